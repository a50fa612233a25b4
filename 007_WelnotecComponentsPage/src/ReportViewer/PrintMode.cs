using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.Helpers;
using Welnotec.Components.Page.Helpers;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// The Description texts are the labels shown to the user, so renaming them changes the
    /// display.
    /// </summary>
    public enum PrintMode
    {
        [Description("Only Default View")]
        OnlyDefault,
        [Description("Stack Horizontally")]
        StackHorizontally,
        [Description("Stack Vertically")]
        StackVertically
    }
}
