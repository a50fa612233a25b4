/*
 * Configures one summarized-value field of a matrix report in the designer. Three dependency
 * properties hold the editable summary name, a list of values separated by carriage returns, and a
 * null-inclusion flag. PopulateDimensionConfiguration copies a SummarizedValueData into those
 * properties, and GetSummaryData builds a new SummarizedValueData from them, so the two convert in
 * opposite directions. BeforeEdit snapshots the properties and Cancel restores them. BuildActions
 * assembles the context menu, whose commands act either on this field or on its whole parent
 * dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using System.Windows.Controls;
using Welnotec.Controls.ReportDesigner;

namespace Welnotec.Designers.Reports.Matrix
{
    public class SummaryFieldConfig : DimensionConfig
    {
        /// <summary>
        /// Snapshot taken by BeforeEdit and written back by Cancel; these fields only hold
        /// meaningful values once an edit has begun.
        /// </summary>
        private string _previousTitle;
        private string _previousValues;
        private bool _previousIncludeNulls;

        /// <summary>
        /// Defaults to "Summarized Value Dimension" until a populated SummarizedValueData supplies
        /// a name; the setter is internal, so code outside the assembly can only read it.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SummaryFieldConfig), new PropertyMetadata("Summarized Value Dimension"));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            internal set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Holds all values as one string with entries separated by "\r"; null means there are no
        /// values.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(string), typeof(SummaryFieldConfig), new PropertyMetadata(null));
        public string Values
        {
            get { return (string)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        public static readonly DependencyProperty IncludeNullsProperty = DependencyProperty.Register("IncludeNulls", typeof(bool), typeof(SummaryFieldConfig), new PropertyMetadata(false));
        public bool IncludeNulls
        {
            get { return (bool)GetValue(IncludeNullsProperty); }
            set { SetValue(IncludeNullsProperty, value); }
        }

        public static readonly DependencyProperty IsOtherProperty = DependencyProperty.Register("IsOther", typeof(bool), typeof(SummaryFieldConfig), new PropertyMetadata(false));
        public bool IsOther
        {
            get { return (bool)GetValue(IsOtherProperty); }
            set { SetValue(IsOtherProperty, value); }
        }
    

        public SummaryFieldConfig()
        {
            this.Style = MatrixResources.SummaryFieldConfig;
        }

        #region Implementation
        public override string ElementId
        {
            get 
            {
                // Prefers the Id of the bound SummarizedValueData; with any other data context it
                // falls back to the parent dimension's id, and with neither it yields null.
                if (this.DataContext is SummarizedValueData)
                    return ((SummarizedValueData)this.DataContext).Id;
                else if (this.ParentDimension != null)
                    return this.ParentDimension.ElementId;
                else
                    return null;
             }
        }
        private void AddSummary()
        {
            if (MatrixConfig != null)
            {
                // The new summary is added as a child of the parent dimension, identified by its
                // ElementId; nothing happens when no MatrixConfig is attached.
                MatrixConfig.AddChildElement(ParentDimension.ElementId);
            }
        }

        protected override void BeforeEdit()
        {
            // Base runs first, then the current Title, Values and IncludeNulls are captured so
            // Cancel can return to them; IsOther is not part of the snapshot.
            base.BeforeEdit();

            this._previousTitle = this.Title;
            this._previousValues = this.Values;
            this._previousIncludeNulls = this.IncludeNulls;
        }
        public override void Cancel()
        {
            this.Title = this._previousTitle;
            this.Values = this._previousValues;
            this.IncludeNulls = this._previousIncludeNulls;

            // The properties are restored first, so they already hold their pre-edit values when
            // base.Cancel runs.
            base.Cancel();
        }

        public SummarizedValueData GetSummaryData()
        {
            // Splitting on "\r" with RemoveEmptyEntries drops blank entries: "A\r\rB" becomes
            // ["A", "B"], and a null Values gives an empty array rather than null.
            SummarizedValueData summarizedValueData = new SummarizedValueData()
            {
                SummaryName = this.Title,
                Values = this.Values != null ? this.Values.Split(new String[] { "\r" }, StringSplitOptions.RemoveEmptyEntries) : new string[0],
                IncludeNulls = this.IncludeNulls,
            };

            return summarizedValueData;
        }
        internal override IEnumerable<ContextMenuItem> BuildActions()
        {
            List<ContextMenuItem> actions = new List<ContextMenuItem>();
            actions.Add(new ContextMenuItem("Edit", item => this.Edit()));

            // Move labels follow the parent's orientation: Horizontal gives Up and Down, and any
            // other orientation gives Left and Right; each move is offered only when the field is
            // not already at that end.
            if (!IsFirstDimension)
                actions.Add(new ContextMenuItem(string.Format("Move Field {0}", this.ParentDimension.Orientation == Orientation.Horizontal ? "Up" : "Left"), item => this.OnMoveUp()));

            if (!IsLastDimension)
                actions.Add(new ContextMenuItem(string.Format("Move Field {0}", this.ParentDimension.Orientation == Orientation.Horizontal ? "Down" : "Right"), item => this.OnMoveDown()));

            // Removing this single field is offered only when the parent reports
            // HasManyConfigurations.
            if(this.ParentDimension.HasManyConfigurations)
                actions.Add(new ContextMenuItem("Remove Field", item => this.OnRemove()));

            if (this.ParentDimension != null)
            {
                // Commands below the separator act on the whole parent dimension, that is, on
                // every summary it holds.
                actions.Add(ContextMenuItem.SeparatorItem);
                actions.Add(new ContextMenuItem("Add Summary", item => this.AddSummary()));

                if (!this.ParentDimension.IsFirstDimension)
                    actions.Add(new ContextMenuItem("Move All Summaries Up", item => this.OnMoveParentUp()));
                if (!this.ParentDimension.IsLastDimension)
                    actions.Add(new ContextMenuItem("Move All Summaries Down", item => this.OnMoveParentDown()));

                actions.Add(new ContextMenuItem("Remove All Summaries", item => this.OnRemoveParent()));
            }

            return actions;
        }

        public static void PopulateDimensionConfiguration(SummarizedValueData dimension, SummaryFieldConfig dimensionConfig)
        {
            dimensionConfig.Title = dimension.SummaryName;
            // Joins with "\r" to match the split in GetSummaryData, so a round trip keeps the
            // non-empty values in order; a null array stays null.
            dimensionConfig.Values = dimension.Values != null ? string.Join("\r", dimension.Values) : null;
            dimensionConfig.IncludeNulls = dimension.IncludeNulls;
        }

        #endregion
    }
}
