/*
 * Exposes a field cell template for editing: the bound field's name and title, a format string and
 * the text stored for null values. Each setter writes straight into the wrapped template. It
 * raises a change notification only when the new string differs by value, so an equal assignment
 * stays silent.
 */
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace Welnotec.Designers.Reports.Templates
{
    public class CellFieldTemplateModel : CellDataTemplateModel
    {
        #region Constructors

        public CellFieldTemplateModel(CellTemplateModel owner, CellFieldTemplate template)
            : base(owner)
        {
            // One object serves as both the base template and the typed field template; a null
            // argument yields a fresh template, so the getters below always have an object to
            // read.
            this.template = this.fieldTemplate = template ?? new CellFieldTemplate();
        }
        #endregion

        #region Properties
        public string FieldName
        {
            get { return this.fieldTemplate.FieldName; }
            set
            {
                if (this.fieldTemplate.FieldName != value)
                {
                    this.fieldTemplate.FieldName = value;
                    this.OnPropertyChanged("FieldName");
                }
            }
        }

        public string FieldTitle
        {
            get { return this.fieldTemplate.FieldTitle; }
            set
            {
                if (this.fieldTemplate.FieldTitle != value)
                {
                    this.fieldTemplate.FieldTitle = value;
                    this.OnPropertyChanged("FieldTitle");
                }
            }
        }

        public string StringFormat
        {
            get { return this.fieldTemplate.StringFormat; }
            set
            {
                if (this.fieldTemplate.StringFormat != value)
                {
                    this.fieldTemplate.StringFormat = value;
                    this.OnPropertyChanged("StringFormat");
                }
            }
        }

        public string NullString
        {
            get { return this.fieldTemplate.NullString; }
            set
            {
                if (this.fieldTemplate.NullString != value)
                {
                    this.fieldTemplate.NullString = value;
                    this.OnPropertyChanged("NullString");
                }
            }
        }
        #endregion

        #region Internal members

        /// <summary>
        /// Same reference as the base template field, typed so the field-specific members are
        /// reachable without casting.
        /// </summary>
        private CellFieldTemplate fieldTemplate;

        #endregion
    }
}
