using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Charting;

#if !SILVERLIGHT && !WELNOTEC_LIB
#endif

namespace Welnotec.Designers.Reports.Controls
{
    public class ChartTabItem : DesignerTabItem
    {
        #region Variables
        protected ChartHost chart;
        #endregion

        public ChartTabItem()
            : base()
        {
            InitChartItem();
        }

        #region Properties
        public ChartHost Chart
        {
            get
            {
                return this.chart;
            }
        }
        #endregion

        #region Methods
        protected virtual void InitChartItem()
        {
            Content = chart = new ChartHost();
        }
        #endregion
    }
}
