/*
 * Presents one summary-field entry in the property grid. Field, Show Other and Other Title read
 * and write the parent SummarizedValueDimensionConfig, so any entry that shares that parent sees
 * the same values. Title, Values and Include Nulls belong to the entry itself. IsOther is hidden
 * and read-only, and the Show Other, Other Title, Values and Include Nulls properties are shown or
 * hidden according to it. Every setter raises a change notification under the property's own name.
 */
using DecisionsFramework.Design.Properties;
using DecisionsFramework;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Utilities.validation.Rules;

namespace Welnotec.Designers.Reports.Matrix.Editors
{
    [ValidationRules]
    public class SummaryFieldConfigInfo : DimensionConfigInfo
    {
        public SummaryFieldConfigInfo(SummaryFieldConfig config, string[] availableFields) : base(config, availableFields)
        {
        }

        /// <summary>
        /// The parent is read with "as", so a parent of any other type gives null here.
        /// </summary>
        [PropertyHidden]
        internal SummarizedValueDimensionConfig ParentDimension
        {
            get
            {
                return ((SummaryFieldConfig)this.Config).ParentDimension as SummarizedValueDimensionConfig;
            }
        }

        [PropertyClassification(0, "Field", "Edit")]
        [SelectStringEditor("AvailableFields", SelectStringEditorType.DropDown, true)]
        [EmptyStringRule("Field is required")]
        public string SelectedFieldName
        {
            get
            {
                // Writes to the parent, so changing the field on one entry changes it for the
                // whole dimension.
                return this.ParentDimension.SelectedFieldName;
            }
            set
            {
                this.ParentDimension.SelectedFieldName = value;
                this.OnPropertyChanged("SelectedFieldName");
            }
        }

        [PropertyClassification(1, "Show Other", "Edit")]
        [PropertyHiddenByValue("IsOther", false, false)]
        public bool HasOther
        {
            get
            {
                return this.ParentDimension.HasOther;
            }
            set
            {
                this.ParentDimension.HasOther = value;
                this.OnPropertyChanged("HasOther");
            }
        }

        /// <summary>
        /// Hidden and without a setter; it exists so the PropertyHiddenByValue attributes in this
        /// class can refer to it by name.
        /// </summary>
        [PropertyHidden()]
        public bool IsOther
        {
            get
            {
                return ((SummaryFieldConfig)this.Config).IsOther;
            }
        }

        [PropertyClassification(2, "Other Title", "Edit")]
        [PropertyHiddenByValue("IsOther", false, false)]
        public string OtherLabel
        {
            get
            {
                return this.ParentDimension.OtherLabel;
            }
            set
            {
                this.ParentDimension.OtherLabel = value;
                this.OnPropertyChanged("OtherLabel");
            }
        }

        /// <summary>
        /// EmptyStringRule makes an empty title a validation failure.
        /// </summary>
        [PropertyClassification(3, "Title", "Edit")]
        [EmptyStringRule("Title is required")]
        public string Title
        {
            get
            {
                return ((SummaryFieldConfig)this.Config).Title;
            }
            set
            {
                ((SummaryFieldConfig)this.Config).Title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// The value is stored as one string on the entry and edited in a multi-line text editor.
        /// </summary>
        [PropertyClassification(4, "Values", "Edit")]
        [PropertyHiddenByValue("IsOther", false, false)]
        [LongTextPropertyEditor(42)]
        public string Values
        {
            get
            {
                return ((SummaryFieldConfig)this.Config).Values;
            }
            set
            {
                ((SummaryFieldConfig)this.Config).Values = value;
                this.OnPropertyChanged("Values");
            }
        }

        [PropertyClassification(5, "Include Nulls", "Edit")]
        [PropertyHiddenByValue("IsOther", false, false)]
        public bool IncludeNulls
        {
            get
            {
                return ((SummaryFieldConfig)this.Config).IncludeNulls;
            }
            set
            {
                ((SummaryFieldConfig)this.Config).IncludeNulls = value;
                this.OnPropertyChanged("IncludeNulls");
            }
        }
    }
}
