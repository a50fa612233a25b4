/*
 * A data-grid row item that holds a report row's entity links, preview text, action headers and
 * colour brushes, and raises property-change notifications so bound UI refreshes. The loader code
 * fills in the preview text, entity info and action headers. GridAction and HasGridAction are
 * computed from those headers on each read. Default brushes come from a theme brush collection
 * read once in the static constructor.
 */
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Controls.DataGrid;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.Report;
using NorbeTix.UI.Themes;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Controls.ReportDesigner
{
    /// <summary>
    /// Represents a row in an ViewDataSet control, encapsulating metadata for expected actions and preview text.
    /// </summary>
    public class ReportRowItem : SilverDataGridItem
    {

        #region Properties

        /// <summary>
        /// Loaded once, on first use of the type. It may be null, which ElementDefaultBrushes
        /// handles by leaving its brushes unset.
        /// </summary>
        private static BrushesCollection brushesCollection;
        
        static ReportRowItem()
        {
            brushesCollection = ThemeManager.Instance.GetBrushesCollectionByKey("DataGridRowBrushes");
        }

        private string previewText;

        /// <summary>
        /// Starts as an empty array, but the EntityActions setter stores whatever it is given,
        /// including null.
        /// </summary>
        private DecisionsFramework.Design.Report.EntityReportAction[] entityActions = new EntityReportAction[0];

        /// <summary>
        /// Null until RowActionHeaders is first set; the setter then stores an empty array in place
        /// of null.
        /// </summary>
        private ActionHeader[] rowActionHeaders;

        /// <summary>
        /// Actions that are available
        /// </summary>
        public DecisionsFramework.Design.Report.EntityReportAction[] EntityActions
        {
            get { return this.entityActions; }
            set 
            {
                this.entityActions = value;
                OnPropertyChanged("EntityActions");
            }
        }

        /// <summary>
        /// Creates the item object with the default brushes and an empty cells colors dictionary.
        /// </summary>
        public ReportRowItem()
        {
            // ElementDefaultBrushes builds a new instance on each read, so items do not share one
            // brushes object.
            this.brushes = ElementDefaultBrushes;
            this.cellsColors = new Dictionary<string, ReportElementBrushes>();
        }

        /// <summary>
        /// The preview text for the row.  
        /// </summary>
        public string PreviewText
        {
            get { return this.previewText; }
            set
            {
                this.previewText = value;
                OnPropertyChanged("PreviewText");
            }
        }

        /// <summary>
        /// The list of action headers for the row. The action headers each represend zero parameter entity actions.
        /// </summary>
        public ActionHeader[] RowActionHeaders
        {
            get { return this.rowActionHeaders; }
            set
            {
                // A null value is stored as an empty array. Notifications are raised for
                // GridAction and HasGridAction because both are computed from these headers.
                this.rowActionHeaders = value ?? new ActionHeader[0];
                OnPropertyChanged("Actions");
                OnPropertyChanged("GridAction");
                OnPropertyChanged("HasGridAction");
            }
        }

        /// <summary>
        /// The default grid action to perform, if any. This will be null if no valid actions exist.
        /// </summary>
        public ActionHeader GridAction
        {
            // Skips null headers, sorts by Order and returns the first one marked
            // IsDefaultGridAction. Example: defaults with Order 5 and Order 2 give the Order 2
            // header. OrderBy is stable, so equal orders keep their array order.
            get { return (this.rowActionHeaders ?? new ActionHeader[0]).Where(a => a != null).OrderBy(a => a.Order).FirstOrDefault(a => a.IsDefaultGridAction); }
        }

        /// <summary>
        /// True if there is a valid grid action for this item.
        /// </summary>
        public bool HasGridAction
        {
            get { return GridAction != null; }
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Set by LoadReportRowData to the first entity link used to fetch the actions.
        /// </summary>
        internal EntityReportAction EntityInfo { get; set; }

        internal bool IsLoading { get; set; }
        #endregion

        #region Brushes properties

        private ReportElementBrushes brushes;
        private Dictionary<string, ReportElementBrushes> cellsColors;

        public ReportElementBrushes Brushes
        {
            get { return brushes; }
            set { brushes = value; OnPropertyChanged("Brushes"); }
        }

        public Dictionary<string,ReportElementBrushes> CellsColors
        {
            get { return cellsColors;}
            // Null becomes an empty dictionary, so lookups by column key never hit a null
            // dictionary.
            set { cellsColors = value ?? new Dictionary<string, ReportElementBrushes>(); OnPropertyChanged("CellsColors"); }
        }
        #endregion

        #region Mouse over property
        
        private bool isMouseOver;

        /// <summary>
        /// Unlike the other settable properties, this one raises no change notification.
        /// </summary>
        public bool IsMouseOver { 
            get
            {
                return isMouseOver;
            }
            set
            {
                isMouseOver = value;             
            }
        }

        /// <summary>
        /// Copies the Foreground, SelectedForeground, Background and SelectedBackground brushes,
        /// taking the first entry with each key. A missing key, or a null collection, leaves that
        /// brush at its default.
        /// </summary>
        internal static ReportElementBrushes ElementDefaultBrushes
        {
            get
            {
                ReportElementBrushes reportDesignerElementBrushes = new ReportElementBrushes();
                if (brushesCollection != null)
                {
                    BrushInfo foreground = brushesCollection.Where(item => item.Key == "Foreground").FirstOrDefault();
                    if (foreground != null) reportDesignerElementBrushes.Foreground = foreground.Value;

                    BrushInfo selForeground = brushesCollection.Where(item => item.Key == "SelectedForeground").FirstOrDefault();
                    if (selForeground != null) reportDesignerElementBrushes.SelectedForeground = selForeground.Value;

                    BrushInfo background = brushesCollection.Where(item => item.Key == "Background").FirstOrDefault();
                    if (background != null) reportDesignerElementBrushes.Background = background.Value;

                    BrushInfo selBackground = brushesCollection.Where(item => item.Key == "SelectedBackground").FirstOrDefault();
                    if (selBackground != null) reportDesignerElementBrushes.SelectedBackground = selBackground.Value;
                }
                return reportDesignerElementBrushes;
            }
        }
        #endregion


        public DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[] SelectionParameters { get; set; }

        public int RowId { get; set; }
    }
}
