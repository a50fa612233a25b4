/*
 * Holds the shared state of a matrix report wizard: field and dimension arrays, the current
 * selection, display flags, lists of hidden row and column values, and callback delegates.
 * MatrixWizardContext has no logic of its own, and each property is a plain read-write wrapper
 * over a private field with no checks. Values therefore start as null or false until a caller
 * assigns them, and every holder of the same instance sees each change. HiddenMatrixValue pairs a
 * DataDimension with a row flag and cannot be changed after construction.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Components.Page.Matrix
{
    /// <summary>
    /// Getters return the stored list and array references themselves, so changing their contents
    /// through a getter changes the context's state directly.
    /// </summary>
    public sealed class MatrixWizardContext
    {
        /// <summary>
        /// Both hidden-value lists start null, and nothing here creates them, so a caller must
        /// assign a list before adding to it.
        /// </summary>
        List<HiddenMatrixValue> rowHiddenVaues;
        List<HiddenMatrixValue> columnsHiddenVaues;

        public List<HiddenMatrixValue> RowHiddenVaues
        {
            get { return rowHiddenVaues; }
            set { rowHiddenVaues = value; }
        }

        public List<HiddenMatrixValue> ColumnsHiddenVaues
        {
            get { return columnsHiddenVaues; }
            set { columnsHiddenVaues = value; }
        }

        /// <summary>
        /// Fields is stored as given and is not filled from FieldInitializer, which is only stored
        /// here and never called, so it stays null until a caller assigns it.
        /// </summary>
        ReportFieldInfo[] fields;
        public ReportFieldInfo[] Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        /// <summary>
        /// Dimensions follows the same rule: DimensionInitializer is never called here, so it does
        /// not fill this array.
        /// </summary>
        AbstractDimension[] dimensions;
        public AbstractDimension[] Dimensions
        {
            get { return dimensions; }
            set { dimensions = value; }
        }

        bool isRow;
        public bool IsRow
        {
            get { return isRow; }
            set { isRow = value; }
        }

        /// <summary>
        /// Nothing checks that SelectedField or SelectedDimension belongs to Fields or Dimensions.
        /// </summary>
        ReportFieldInfo selectedField;
        public ReportFieldInfo SelectedField
        {
            get { return selectedField; }
            set { selectedField = value; }
        }

        AbstractDimension selectedDimension;
        public AbstractDimension SelectedDimension
        {
            get { return selectedDimension; }
            set { selectedDimension = value; }
        }

        string dimensionContextId;
        public string DimensionContextId
        {
            get { return dimensionContextId; }
            set { dimensionContextId = value; }
        }


        /// <summary>
        /// Like every bool flag in this class, this one starts false.
        /// </summary>
        bool shouldRefresh;
        public bool ShouldRefresh
        {
            get { return shouldRefresh; }
            set { shouldRefresh = value; }
        }

        bool showMatrixIntersection;
        public bool ShowMatrixIntersection
        {
            get { return showMatrixIntersection; }
            set { showMatrixIntersection = value; }
        }

        bool showIntersectionTemplateEditor;
        public bool ShowIntersectionTemplateEditor
        {
            get { return showIntersectionTemplateEditor; }
            set { showIntersectionTemplateEditor = value; }
        }

        bool showSummaryIntersectionTemplateEditor;
        public bool ShowSummaryIntersectionTemplateEditor
        {
            get { return showSummaryIntersectionTemplateEditor; }
            set { showSummaryIntersectionTemplateEditor = value; }
        }

        /// <summary>
        /// The context never invokes these callbacks itself; a caller that invokes one that was
        /// never set gets a NullReferenceException.
        /// </summary>
        Action<DataDimension> showRowDataDimension;
        public Action<DataDimension> ShowRowDataDimension
        {
            get { return showRowDataDimension; }
            set { showRowDataDimension = value; }
        }

        Action<DataDimension> showColumnDataDimension;
        public Action<DataDimension> ShowColumnDataDimension
        {
            get { return showColumnDataDimension; }
            set { showColumnDataDimension = value; }
        }

        Func<ReportFieldInfo[]> fieldInitializer;
        public Func<ReportFieldInfo[]> FieldInitializer
        {
            get { return fieldInitializer; }
            set { fieldInitializer = value; }
        }

        Func<string, AbstractDimension[]> dimensionInitializer;
        public Func<string, AbstractDimension[]> DimensionInitializer
        {
            get { return dimensionInitializer; }
            set { dimensionInitializer = value; }
        }

        Action<AbstractDimension, string, bool> addDimensionHandler;
        public Action<AbstractDimension, string, bool> AddDimensionHandler
        {
            get { return addDimensionHandler; }
            set { addDimensionHandler = value; }
        }

        /// <summary>
        /// This handler takes the same parameters as AddDimensionHandler but returns a string to
        /// its caller.
        /// </summary>
        Func<AbstractDimension, string, bool, string> addAndEditDimensionHandler;
        public Func<AbstractDimension, string, bool, string> AddAndEditDimensionHandler
        {
            get { return addAndEditDimensionHandler; }
            set { addAndEditDimensionHandler = value; }
        }

        Action<bool> showTemplateEditor;
        public Action<bool> ShowTemplateEditor
        {
            get { return showTemplateEditor; }
            set { showTemplateEditor = value; }
        }
    }

    /// <summary>
    /// Its setters are private and only the constructor assigns them, so an instance keeps the same
    /// dimension and flag for its whole lifetime.
    /// </summary>
    public sealed class HiddenMatrixValue
    {
        /// <summary>
        /// The constructor does not check dataDimension for null; it stores whatever it is given.
        /// </summary>
        public HiddenMatrixValue(DataDimension dataDimension, bool isRowValue)
        {
            this.DataDimension = dataDimension;
            this.IsRowValue = isRowValue;
        }

        DataDimension dataDimension;
        public DataDimension DataDimension
        {
            get { return dataDimension; }
            private set { dataDimension = value; }
        }

        bool isRowValue;
        public bool IsRowValue
        {
            get { return isRowValue; }
            private set { isRowValue = value; }
        }


    }
}
