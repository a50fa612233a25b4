/*
 * Exposes an image cell template for editing: the field that supplies the image, plus its default
 * width and height. Setters write into the wrapped template and announce a change only when the
 * value actually differs.
 */
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace Welnotec.Designers.Reports.Templates
{
    public class CellImageTemplateModel : CellDataTemplateModel
    {
        #region Constructors

        public CellImageTemplateModel(CellTemplateModel owner, CellImageTemplate template)
            : base(owner)
        {
            // Shares one template object with the base class; null is replaced by a new image
            // template.
            this.template = this.imageTemplate = template ?? new CellImageTemplate();
        }
        #endregion
        #region Properties

        public string FieldName
        {
            get { return this.imageTemplate.FieldName; }
            set
            {
                if (this.imageTemplate.FieldName != value)
                {
                    this.imageTemplate.FieldName = value;
                    this.OnPropertyChanged("FieldName");
                }
            }
        }
        
        public double DefaultWidth
        {
            get { return this.imageTemplate.DefaultWidth; }
            set
            {
                // Exact double comparison: any difference, however small, is stored and announced.
                if (this.imageTemplate.DefaultWidth != value)
                {
                    this.imageTemplate.DefaultWidth = value;
                    this.OnPropertyChanged("DefaultWidth");
                }
            }
        }
        
        public double DefaultHeight
        {
            get { return this.imageTemplate.DefaultHeight; }
            set
            {
                if (this.imageTemplate.DefaultHeight != value)
                {
                    this.imageTemplate.DefaultHeight = value;
                    this.OnPropertyChanged("DefaultHeight");
                }
            }
        }
        #endregion

        #region Internal members

        /// <summary>
        /// Typed alias of the base template field, set once in the constructor.
        /// </summary>
        private CellImageTemplate imageTemplate;

        #endregion
    }
}
