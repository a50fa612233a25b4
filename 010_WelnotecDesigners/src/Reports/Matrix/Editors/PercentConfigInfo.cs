using Decisions.Designers.Properties;
using DecisionsFramework.Design.Properties;
using DecisionsFramework;
using Decisions.Forms.Controls.PropertyEditing.Editors;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using Decisions.Forms.Controls.PropertyEditing;
using Decisions.Forms.Controls.Reports.Matrix.Dimensions;
using Decisions.Forms.Design.ReportDesigner;
using DecisionsFramework.Design.Report;

namespace Welnotec.Designers.Reports.Matrix.Editors
{
    /// <summary>
    /// Adds no properties: a percent dimension shows only what the base sheet provides, and it has
    /// no field list.
    /// </summary>
    public class PercentConfigInfo : DimensionConfigInfo
    {
        public PercentConfigInfo(PercentConfig config)
            : base(config, null)
        {
        }
    }
}
