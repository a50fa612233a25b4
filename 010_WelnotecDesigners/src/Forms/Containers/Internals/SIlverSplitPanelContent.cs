using NorbeTix.UI.Forms;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Forms.Containers.Internals
{
    /// <summary>
    /// Adds nothing to ContentControl; being a distinct sealed type gives the split panel's content
    /// area a type of its own.
    /// </summary>
    public sealed class SilverSplitPanelContent : ContentControl
    {
        public SilverSplitPanelContent()
            : base()
        {

        }
    }
}
