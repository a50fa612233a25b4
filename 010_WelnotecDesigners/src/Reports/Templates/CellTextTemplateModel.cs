/*
 * Exposes a text cell template whose only editable member is its literal text, written through to
 * the template with a notification only on a real change.
 */
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace Welnotec.Designers.Reports.Templates
{
    public class CellTextTemplateModel : CellDataTemplateModel
    {
        #region Constructors

        public CellTextTemplateModel(CellTemplateModel owner, CellTextTemplate template)
            : base(owner)
        {
            // Both fields point at one template; a null argument is replaced by a new text
            // template.
            this.template = this.textTemplate = template ?? new CellTextTemplate();
        }
        #endregion

        #region Properties
        public string Text
        {
            get { return this.textTemplate.Text; }
            set
            {
                if (this.textTemplate.Text != value)
                {
                    this.textTemplate.Text = value;
                    this.OnPropertyChanged("Text");
                }
            }
        }
        #endregion

        #region Internal members

        private CellTextTemplate textTemplate;

        #endregion


    }
}
