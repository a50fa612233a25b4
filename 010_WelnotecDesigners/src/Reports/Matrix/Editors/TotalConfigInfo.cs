/*
 * Wraps a TotalConfig for the property grid with no field list and adds no properties of its own.
 */
using DecisionsFramework.Design.Properties;
using DecisionsFramework;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Report;

namespace Welnotec.Designers.Reports.Matrix.Editors
{
    public class TotalConfigInfo : DimensionConfigInfo
    {
        public TotalConfigInfo(TotalConfig config)
            : base(config, null)
        {
        }
    }
}
