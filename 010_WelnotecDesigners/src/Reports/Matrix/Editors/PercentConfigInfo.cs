/*
 * Wraps a PercentConfig for the property grid with no field list and adds no properties of its
 * own.
 */
using DecisionsFramework.Design.Properties;
using DecisionsFramework;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Report;

namespace Welnotec.Designers.Reports.Matrix.Editors
{
    public class PercentConfigInfo : DimensionConfigInfo
    {
        public PercentConfigInfo(PercentConfig config)
            : base(config, null)
        {
        }
    }
}
