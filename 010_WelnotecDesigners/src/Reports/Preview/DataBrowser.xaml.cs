/*
 * Child window that shows report data in its gridView control. Three Show overloads accept raw
 * columns and data, a ViewReportResultData, or rows with groups, sorts and subtotals. Each
 * overload sets the title only when one is given, initializes the grid and then shows the window.
 * WindowId names the window for IPersistPopupSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Reports.Preview
{
    public partial class DataBrowser : SilverChildWindow, IPersistPopupSize
    {
        public DataBrowser()
        {
            this.InitializeComponent();

            this.DefaultWindowSize = new Size(500, 450);
            this.gridView.Loaded += (sender, e) => this.gridView.PreviewHeight = 150;
        }

        public void Show(object[] columns, System.Collections.IEnumerable data, string[] groupBy, string title)
        {
            // A null or whitespace title keeps the window's current title.
            if (!String.IsNullOrWhiteSpace(title))
                this.WindowTitle = title;

            // Every element of columns must be a ReportColumnInfo, because Cast throws
            // InvalidCastException otherwise.
            var columnInfos = columns.Cast<DecisionsFramework.Design.Report.Service.Comunication.ReportColumnInfo>().ToArray();
            this.gridView.InitializeGrid(columnInfos);
            this.gridView.DataSource = data;

            // groupBy must not be null; each name is applied through SetGroup in array order.
            foreach (string group in groupBy)
                this.gridView.SetGroup(group);

            this.Show();
        }

        public void Show(DecisionsFramework.Design.Report.Service.Comunication.ViewReportResultData viewResultData, string title)
        {
            if (!String.IsNullOrWhiteSpace(title))
                this.WindowTitle = title;

            this.gridView.InitializeGrid(viewResultData);

            this.Show();
        }

        public void Show(string title, DecisionsFramework.Design.Report.Service.Comunication.ReportColumnInfo[] columns,IEnumerable<DecisionsFramework.Design.Report.Service.Comunication.ReportRow> rows, string[] groups, string[] sorts, DecisionsFramework.Design.Report.SubcalcFields.SubCalcFieldDefinition[] subTotals)
        {
            if (!String.IsNullOrWhiteSpace(title))
                this.WindowTitle = title;

            this.gridView.InitializeGrid(columns, rows, null, groups, subTotals, sorts);
            this.Show();
        }

        #region IPersistPopupSize Members

        /// <summary>
        /// The same fixed id is used by every DataBrowser instance.
        /// </summary>
        public string WindowId { get { return "DataBrowserDialog"; } }
        #endregion
    }
}
