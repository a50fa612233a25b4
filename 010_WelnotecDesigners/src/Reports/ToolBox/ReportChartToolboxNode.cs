/*
 * Represents a toolbox entry for one chart type, holding the ChartType as its node data and
 * exposing it through TypeChart.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Report;

namespace Welnotec.Designers.Reports.ToolBox
{
    public class ReportChartToolboxNode : ReportElementNodeBase<ChartType>
    {
        /// <summary>
        /// Sets the icon style directly when already on the UI thread and otherwise passes the work
        /// to SilverDispatcher.Send, so the style is assigned from the dispatcher.
        /// </summary>
        public ReportChartToolboxNode(ChartType chartType, string label, string description)
            : base(chartType, label, description)
        {
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                SetImageUriByElementName();
            }
            else
            {
                DecisionsFramework.SL.SilverDispatcher.Send(SetImageUriByElementName);
            }
        }

        private void SetImageUriByElementName()
        {
            NodeIconStyle = NorbeTix.UI.Themes.ThemeManager.Instance.GetStyle("Icons.InactiveChart");
        }

        public ChartType TypeChart
        {
            get { return NodeData; }
        }
    }
}
