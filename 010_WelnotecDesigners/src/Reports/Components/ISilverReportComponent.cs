/*
 * Report designer component exposing a label and its view.
 */
using System.Windows;

namespace Welnotec.Designers.Reports.Components
{
    public interface ISilverReportComponent
    {
        string Label { get; }
        UIElement View { get; }
    }
}
