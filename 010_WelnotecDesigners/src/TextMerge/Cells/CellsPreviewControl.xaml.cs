/*
 * Shows a cells-merge result as a preview. Assigning PreviewSource copies the template's style
 * settings into bindable properties and wraps the merged data into a single row for the cells
 * list. Every setter raises PropertyChanged so XAML bindings follow each change. The control also
 * hands itself out as a table template provider, so other parts can read the template behind the
 * preview.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Text.Cells;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;
using Welnotec.Components.Page.ReportViewer;

namespace Welnotec.Designers.TextMerge.Cells
{
    public partial class CellsPreviewControl : UserControl, INotifyPropertyChanged, ITableTemplateProvider, IProvider<ITableTemplateProvider>
    {
        private int columns;
        private bool useAlternatedBackground;
        private DesignerColor normalItemBackground;
        private DesignerColor alternateItemBackground;
        /// <summary>
        /// Backing field for PreviewSource; the explicit template provider members read its
        /// Template as well.
        /// </summary>
        private CellsMergeResult previewSource;
        private CellsMergeRow[] rows;
        private bool showLayoutDebug;

        public CellsPreviewControl()
        {
            InitializeComponent();
        }

        public CellsMergeResult PreviewSource
        {
            get { return this.previewSource; }
            set
            {
                this.previewSource = value;
                OnPreviewSourceChanged();
            }
        }

        public int Columns
        {
            get { return this.columns; }
            set
            {
                this.columns = value;
                OnPropertyChanged("Columns");
            }
        }
        
        public bool UseAlternatedBackground
        {
            get { return this.useAlternatedBackground; }
            set
            {
                this.useAlternatedBackground = value;
                OnPropertyChanged("UseAlternatedBackground");
            }
        }
        
        public DesignerColor NormalItemBackground
        {
            get { return this.normalItemBackground; }
            set
            {
                this.normalItemBackground = value;
                OnPropertyChanged("NormalItemBackground");
            }
        }
        
        public DesignerColor AlternateItemBackground
        {
            get { return this.alternateItemBackground; }
            set
            {
                this.alternateItemBackground = value;
                OnPropertyChanged("AlternateItemBackground");
            }
        }
        
        public CellsMergeRow[] Rows
        {
            get { return this.rows; }
            set
            {
                this.rows = value;
                OnPropertyChanged("Rows");
            }
        }
        
        public bool ShowLayoutDebug
        {
            get { return this.showLayoutDebug; }
            set
            {
                this.showLayoutDebug = value;
                OnPropertyChanged("ShowLayoutDebug");
            }
        }

        /// <summary>
        /// Rebuilds all derived state from previewSource. With no template, only the PreviewSource
        /// notification happens, so Rows and any style values from an earlier source stay as they
        /// were. With a template but no style, only the rows are replaced.
        /// </summary>
        void OnPreviewSourceChanged()
        {
            var template = previewSource?.Template;
            if (template != null)
            {
                if (template.Style != null)
                {
                    // A non-positive column count falls back to one: Style.Columns of 0 or -2
                    // gives 1, while 3 stays 3.
                    this.Columns = template.Style.Columns > 0 ? template.Style.Columns : 1;
                    this.UseAlternatedBackground = template.Style.UseCellsAlternatedBackground;
                    this.NormalItemBackground = template.Style.CellsNormalBackground;
                    this.AlternateItemBackground = template.Style.CellsAlternateBackground;
                }

                // All merged data goes into one row, and the same array feeds both the list's
                // ItemsSource and the Rows property.
                var r = new[] {new CellsMergeRow {Data = this.previewSource.Data}};
                this.cellsList.ItemsSource = r;
                this.Rows = r;

            }

            // Raised last, after the derived properties, so listeners of PreviewSource already see
            // the updated columns, backgrounds and rows.
            OnPropertyChanged("PreviewSource");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local, so a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler PropertyChanged = this.PropertyChanged;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The provider handed out is this control itself.
        /// </summary>
        ITableTemplateProvider IProvider<ITableTemplateProvider>.GetProvidedStuff()
        {
            return this;
        }
        /// <summary>
        /// Follows previewSource, so it is null until a source with a template is assigned.
        /// </summary>
        TableTemplate ITableTemplateProvider.Template
        {
            get { return previewSource?.Template; }
        }

        /// <summary>
        /// No summary template is offered; this getter always returns null.
        /// </summary>
        TableTemplate ITableTemplateProvider.SummaryTemplate
        {
            get
            {
                return null;
            }
        }
    }

    /// <summary>
    /// One row of the cells list, holding the data pairs merged into it.
    /// </summary>
    public class CellsMergeRow
    {
        public DataPair[] Data { get; set; }
    }
}
