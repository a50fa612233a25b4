/*
 * Lists the ways a report can be printed, each with a Description attribute holding a readable
 * label for display.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Components.Page.ReportViewer
{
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
