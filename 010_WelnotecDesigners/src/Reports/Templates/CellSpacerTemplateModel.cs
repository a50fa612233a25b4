/*
 * Wraps a spacer cell template, which has no editable members of its own; only the inherited style
 * and owner apply.
 */
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace Welnotec.Designers.Reports.Templates
{
    public class CellSpacerTemplateModel : CellDataTemplateModel
    {
        #region Constructors

        public CellSpacerTemplateModel(CellTemplateModel owner, CellSpacerTemplate template)
            : base(owner)
        {
            // A null template becomes a new spacer template, shared with the base field.
            this.template = this.spacerTemplate = template ?? new CellSpacerTemplate();
        }
        #endregion

        #region Internal members

        private CellSpacerTemplate spacerTemplate;

        #endregion
    }
}
