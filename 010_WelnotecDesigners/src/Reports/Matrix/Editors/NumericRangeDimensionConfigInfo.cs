/*
 * Presents a NumericRangeDimensionConfig's settings as property-grid properties. Each property
 * reads from and writes straight through to the wrapped config, then raises a change notification
 * under its own name. The PropertyClassification numbers set the display order: field, sort,
 * start, the below-start action and label, the ranges, then the above-range action and label. Each
 * label is tied to its action through PropertyHiddenByValue on the None value.
 */
using System;
using DecisionsFramework.Design.Properties;
using DecisionsFramework;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Utilities.validation.Rules;

namespace Welnotec.Designers.Reports.Matrix.Editors
{
    [ValidationRules]
    public class NumericRangeDimensionConfigInfo : DimensionConfigInfo
    {
        /// <summary>
        /// The config and field list go to the base; the field list feeds the AvailableFields
        /// drop-down used by SelectedFieldName.
        /// </summary>
        public NumericRangeDimensionConfigInfo(NumericRangeDimensionConfig config, string[] availableFields)
            : base(config, availableFields)
        {
        }

        /// <summary>
        /// EmptyStringRule makes an empty field name a validation failure, which the matrix popup's
        /// IsValid check then reports.
        /// </summary>
        [PropertyClassification(0, "Field", "Edit")]
        [SelectStringEditor("AvailableFields", SelectStringEditorType.DropDown, true)]     
        [EmptyStringRule("Field is required")]
        public string SelectedFieldName
        {
            get
            {
                return this.Config.SelectedFieldName;
            }
            set
            {
                this.Config.SelectedFieldName = value;
                this.OnPropertyChanged("SelectedFieldName");
            }
        }

        [PropertyClassification(2, "Sort", "Edit")]
        public SortOrder SortOrder
        {
            get
            {
                // The constructor accepts only a NumericRangeDimensionConfig, so this cast and the
                // ones below rely on Config still holding that instance.
                return ((NumericRangeDimensionConfig)this.Config).SortOrder;
            }
            set
            {
                ((NumericRangeDimensionConfig)this.Config).SortOrder = value;
                this.OnPropertyChanged("SortOrder");
            }
        }

        /// <summary>
        /// Order 15 sits between the below-start settings (9, 10) and the above-range settings (20,
        /// 25), which follows the value order from low to high.
        /// </summary>
        [PropertyClassification(15, "Ranges", "Edit")]
        public NumericRangeSummary[] NumericRangeSummaries
        {
            get
            {
                return ((NumericRangeDimensionConfig)this.Config).NumericRangeSummaries;
            }
            set
            {
                ((NumericRangeDimensionConfig)this.Config).NumericRangeSummaries = value;
                this.OnPropertyChanged("NumericRangeSummaries");
            }
        }

        [PropertyClassification(9, "Less than Start Action", "Edit")]
        public SummaryOverflowType BeforeSummariesAction
        {
            get
            {
                return ((NumericRangeDimensionConfig)this.Config).BeforeSummariesAction;
            }
            set
            {
                ((NumericRangeDimensionConfig)this.Config).BeforeSummariesAction = value;
                this.OnPropertyChanged("BeforeSummariesAction");
            }
        }

        [PropertyClassification(10, "Less than Start Label", "Edit")]
        [PropertyHiddenByValue("BeforeSummariesAction", SummaryOverflowType.None, true)]
        public string BeforeSummariesLabel
        {
            get
            {
                return ((NumericRangeDimensionConfig)this.Config).BeforeSummariesLabel;
            }
            set
            {
                ((NumericRangeDimensionConfig)this.Config).BeforeSummariesLabel = value;
                this.OnPropertyChanged("BeforeSummariesLabel");
            }
        }

        [PropertyClassification(20, "Greater than Ranges Action", "Edit")]
        public SummaryOverflowType AfterSummariesAction
        {
            get
            {
                return ((NumericRangeDimensionConfig)this.Config).AfterSummariesAction;
            }
            set
            {
                ((NumericRangeDimensionConfig)this.Config).AfterSummariesAction = value;
                this.OnPropertyChanged("AfterSummariesAction");
            }
        }

        [PropertyClassification(25, "Greater than Ranges Label", "Edit")]
        [PropertyHiddenByValue("AfterSummariesAction", SummaryOverflowType.None, true)]
        public string AfterSummariesLabel
        {
            get
            {
                return ((NumericRangeDimensionConfig)this.Config).AfterSummariesLabel;
            }
            set
            {
                ((NumericRangeDimensionConfig)this.Config).AfterSummariesLabel = value;
                this.OnPropertyChanged("AfterSummariesLabel");
            }
        }

        /// <summary>
        /// Order 5 places Start after Sort (2) and before the below-start action (9).
        /// </summary>
        [PropertyClassification(5, "Start", "Edit")]
        public decimal Start
        {
            get
            {
                return ((NumericRangeDimensionConfig)this.Config).Start;
            }
            set
            {
                ((NumericRangeDimensionConfig)this.Config).Start = value;
                this.OnPropertyChanged("Start");
            }
        }
    }
}
