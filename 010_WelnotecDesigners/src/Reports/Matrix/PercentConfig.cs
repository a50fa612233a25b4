/*
 * Configures a percentage dimension: it takes the percent style, reads its id from a bound
 * `AbstractDimension`, and opens its editor when clicked.
 */
using System.Windows;
using Welnotec.Designers.Reports.Matrix;

namespace Welnotec.Designers.Reports.Matrix
{
    public class PercentConfig : DimensionConfig
    {
        public PercentConfig()
        {
            Style = MatrixResources.PercentConfig;
        }

        public override string ElementId
        {
            get
            {
                // Any other data context, including null, gives a null id.
                if (DataContext is DecisionsFramework.Design.Report.Matrix.AbstractDimension)
                    return ((DecisionsFramework.Design.Report.Matrix.AbstractDimension)DataContext).Id;

                return null;
            }
        }

        protected override void OnDimensionClicked()
        {
            Edit();
        }
    }
}
