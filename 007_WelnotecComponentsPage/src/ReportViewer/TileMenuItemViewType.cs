/*
 * Tells how a tile menu entry is shown: a normal item, a separator, or an items indicator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Welnotec.Controls.Helpers;
using ImageTools;
using ImageTools.IO;
using ImageTools.IO.Png;
using Welnotec.Components.Page.ServiceCatalog;
using Welnotec.Editors.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
    public enum TileMenuItemViewType
    {
        Normal, Separator, ItemsIndicator
    }
}
