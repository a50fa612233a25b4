using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.ReportActions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ReportDefinition;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Controls.Helpers;
using Welnotec.Components.Controls.ResourceSelector;
using Welnotec.Components.Page.Helpers;
using Welnotec.Controls.Helpers;
using Welnotec.Editors.Editors.ResouceSelector;
using Welnotec.Editors.Editors;
using ImageTools;
using ImageTools.IO;
using ImageTools.IO.Png;
using Welnotec.Components.Page.ServiceCatalog;
using Welnotec.Editors.Editors.UserControls;
using Welnotec.Editors.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Separator and ItemsIndicator entries are laid out as markers rather than as normal clickable
    /// items.
    /// </summary>
    public enum TileMenuItemViewType
    {
        Normal, Separator, ItemsIndicator
    }
}
