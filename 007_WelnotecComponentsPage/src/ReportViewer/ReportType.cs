/*
 * Flags for the report kinds to include; All is 0x06, subtotals and matrix combined.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Welnotec.Controls.Helpers;


namespace Welnotec.Components.Page.ReportViewer
{
    [Flags]
    public enum ReportType
    {
        /// <summary>
        /// Because this value is zero, a HasFlag check for it is true for every value.
        /// </summary>
        ReportsWithGrouping = 0x00,
        ReportsWithSubTotals = 0x02,
        ReportsWithMatrix = 0x04,
        All = 0x06
    }
}
