/*
 * Designer element for a matrix total. It applies the total's style and takes its element id from
 * a bound AbstractDimension, returning null for any other data context. Clicking the element opens
 * the editor directly.
 */
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report;
using System.Windows.Controls;
using DecisionsFramework.Design.Report.Matrix;
using Welnotec.Controls.ReportDesigner;

namespace Welnotec.Designers.Reports.Matrix
{
    public class TotalConfig : DimensionConfig
    {
        public TotalConfig()
        {
            this.Style = MatrixResources.TotalConfig;
        }

        #region Implementation
        public override string ElementId
        {
            get
            {
                if (this.DataContext is AbstractDimension)
                    return ((AbstractDimension)this.DataContext).Id;
                else
                    return null;
            }
        }

        protected override void OnDimensionClicked()
        {
            this.Edit();
        }
        #endregion
    }
}
