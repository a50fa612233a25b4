/*
 * Shows a table template model as a WPF grid with one CellTemplateView per cell position. Setting
 * Model moves the event subscriptions from the old model to the new one and rebuilds the grid.
 * Each later add, move, remove, span-behavior or general change event from the model rebuilds the
 * grid the same way. After each rebuild, RefreshAvailableViews hides the cells covered by a
 * spanning neighbour. After an add or move, the rebuilt view at the event's row and column is also
 * scrolled into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Welnotec.Designers.Reports.Templates.Views
{
    /// <summary>
    /// Displays the cells of a table template in a grid.
    /// </summary>
    [TemplatePart(Name = "TemplateArea", Type = typeof(Grid))]
    public partial class TableTemplateView : ContentControl
    {
        private const string TemplateAreaElementName = "TemplateArea";

        /// <summary>
        /// Identifies the <see cref="Model"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model",
            typeof(TableTemplateModel),
            typeof(TableTemplateView),
            new PropertyMetadata(null, new PropertyChangedCallback(OnModelChanged)));

        /// <summary>
        /// Initializes a new instance of the <see cref="TableTemplateView"/> class.
        /// </summary>
        public TableTemplateView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the model displayed by this view.
        /// </summary>
        public TableTemplateModel Model
        {
            get { return (TableTemplateModel)this.GetValue(ModelProperty); }
            set { this.SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// Static change callback for ModelProperty: it rewires the event handlers from the old
        /// value to the new one and then rebuilds the grid, so a null new value leaves an empty
        /// grid.
        /// </summary>
        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableTemplateView view = d as TableTemplateView;
            if (view != null)
            {
                view.OnViewModelChanged((TableTemplateModel)e.OldValue, (TableTemplateModel)e.NewValue);
                view.Render();
            }
        }

        /// <summary>
        /// Recalculates which of the displayed cells are available.
        /// </summary>
        internal void RefreshCellTemplateViews()
        {
            // Reapplies the span rules to the views already in the grid without rebuilding them,
            // using their order in Children, which is the row-major order Render added them in.
            this.RefreshAvailableViews(this.templateArea.Children.OfType<CellTemplateView>());
        }

        private void OnViewModelChanged(TableTemplateModel oldModel, TableTemplateModel newModel)
        {
            // The old model is unhooked first so that events from a replaced model no longer
            // rebuild this view.
            if (oldModel != null)
            {
                oldModel.CellDataAdded -= this.OnModelCellDataAdded;
                // A move is handled like an add: the grid is rebuilt and the cell's new position
                // is scrolled into view.
                oldModel.CellDataMoved -= this.OnModelCellDataAdded;
                oldModel.CellDataRemoved -= this.OnModelCellDataRemoved;
                oldModel.CellSpanBehaviorChanged -= this.OnModelCellSpanBehaviorChanged;
                // Removal with a newly built EventHandler still works, because delegates to the
                // same method on the same target compare equal.
                oldModel.ModelChanged -= new EventHandler(this.OnModelChanged);
            }

            if (newModel != null)
            {
                newModel.CellDataAdded += this.OnModelCellDataAdded;
                newModel.CellDataMoved += this.OnModelCellDataAdded;
                newModel.CellDataRemoved += this.OnModelCellDataRemoved;
                newModel.CellSpanBehaviorChanged += this.OnModelCellSpanBehaviorChanged;
                newModel.ModelChanged += new EventHandler(this.OnModelChanged);
            }
        }

        private void OnModelCellDataAdded(object sender, CellTemplateEventArgs e)
        {
            // The grid is rebuilt before the lookup so that the view for e.Row and e.Column is the
            // new one.
            this.Render();

            CellTemplateView cellView = this.GetTemplateCellElement(e.Row, e.Column);
            if (cellView != null)
            {
                // Uses the first ScrollViewer returned by GetVisualAncestors; if there is none, no
                // scrolling happens.
                ScrollViewer scrollViewer = this.GetVisualAncestors().OfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer != null)
                {
                    cellView.ScrollIntoView(scrollViewer);
                }
            }
        }

        private void OnModelCellDataRemoved(object sender, CellTemplateEventArgs e)
        {
            this.Render();
        }

        private void OnModelCellSpanBehaviorChanged(object sender, CellTemplateEventArgs e)
        {
            this.Render();
        }

        private void OnModelChanged(object sender, EventArgs e)
        {
            this.Render();
        }

        /// <summary>
        /// Rebuilds the grid of cell views from the model.
        /// </summary>
        private void Render()
        {
            // Detach the existing views from their models.
            foreach (CellTemplateView existingView in this.templateArea.Children.OfType<CellTemplateView>())
            {
                // Old views are marked unavailable and cut loose from their cell models before
                // removal, so that the discarded views no longer hold the models.
                existingView.IsAvailable = false;
                existingView.Model = null;
            }

            this.templateArea.Children.Clear();
            this.templateArea.ColumnDefinitions.Clear();
            this.templateArea.RowDefinitions.Clear();

            // With no model the grid stays empty after the clear.
            if (this.Model == null)
                return;

            int rowCount = this.Model.GetRowCount();
            int columnCount = this.Model.GetColumnCount();
            List<CellTemplateView> views = new List<CellTemplateView>();

            // The loops run up to and including the counts, so rowCount 2 and columnCount 1 give
            // rows 0 to 2 and columns 0 to 1, which is six views.
            for (int row = 0; row <= rowCount; row++)
            {
                this.templateArea.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                for (int column = 0; column <= columnCount; column++)
                {
                    this.templateArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                    // A position may have no cell model; a view is still created there with a null
                    // Model, and RefreshAvailableViews skips it as a span source.
                    CellTemplateModel cellModel = this.Model.GetCellTemplateModel(row, column);
                    if (cellModel != null)
                    {
                        cellModel.IsFirstRow = row == 0;
                        cellModel.IsFirstColumn = column == 0;
                        cellModel.IsLastRow = row == rowCount;
                        cellModel.IsLastColumn = column == columnCount;
                        cellModel.IsFirst = cellModel.IsFirstRow && cellModel.IsFirstColumn;
                        cellModel.IsLast = cellModel.IsLastRow && cellModel.IsLastColumn;
                        // Index is the number of views already built, which matches the view's
                        // position among the grid's children once the views are added.
                        cellModel.Index = views.Count;
                    }

                    CellTemplateView view = new CellTemplateView
                    {
                        Model = cellModel,
                        Row = row,
                        Column = column,
                        HasColumnControls = row == 0 && column < columnCount,
                        HasRowControls = column == 0 && row < rowCount,
                        IsAvailable = true
                    };
                    // Row and Column are copied into the attached Grid properties so that the grid
                    // places the view in that cell.
                    view.SetValue(Grid.RowProperty, view.Row);
                    view.SetValue(Grid.ColumnProperty, view.Column);
                    views.Add(view);
                }
            }

            // Availability is worked out before the views join the grid, so they are added already
            // in their final state.
            this.RefreshAvailableViews(views);

            foreach (CellTemplateView view in views)
            {
                this.templateArea.Children.Add(view);
            }
        }

        private CellTemplateView GetTemplateCellElement(int row, int column)
        {
            // Returns null if no view sits at that position.
            return this.templateArea.Children.OfType<CellTemplateView>().FirstOrDefault(item => item.Row == row && item.Column == column);
        }

        /// <summary>
        /// Marks the views which are covered by a spanning cell as unavailable.
        /// </summary>
        /// <param name="views">
        /// The views to update.
        /// </param>
        private void RefreshAvailableViews(IEnumerable<CellTemplateView> views)
        {
            // Every view is first reset to available, so spans that have since shrunk or been
            // removed stop hiding cells.
            foreach (CellTemplateView view in views)
            {
                view.IsAvailable = true;
            }

            foreach (CellTemplateView view in views)
            {
                // A view that an earlier span has already hidden does not apply its own span.
                // Because the views are in row-major order, the span that starts further up or
                // further left wins.
                if (!view.IsAvailable || view.Model == null)
                    continue;

                if (view.Model.SpanDirection == DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.SpanDirection.Horizontal)
                {
                    if (view.Model.ColumnSpanBehavior == DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.SpanBehavior.Fixed)
                    {
                        // Hides the cells strictly after this one within the span. For example, a
                        // view at column 1 with ColumnSpan 3 hides columns 2 and 3 of its row.
                        MarkUnavailable(views.Where(item => item.Row == view.Row && item.Column > view.Column && item.Column < view.Column + view.ColumnSpan));
                    }
                    else if (view.Model.ColumnSpanBehavior == DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.SpanBehavior.ToEnd)
                    {
                        MarkUnavailable(views.Where(item => item.Row == view.Row && item.Column > view.Column));
                    }
                    else if (view.Model.ColumnSpanBehavior == DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.SpanBehavior.UntilNextItem)
                    {
                        // The nearest later cell in the row that has items stops the span. That
                        // cell stays visible, and only the cells between the two are hidden. If no
                        // such cell exists, the span runs to the end of the row.
                        CellTemplateView spanStopView = views.FirstOrDefault(item => item.Row == view.Row && item.Column > view.Column && item.CellHasItems);
                        if (spanStopView == null)
                            MarkUnavailable(views.Where(item => item.Row == view.Row && item.Column > view.Column));
                        else
                            MarkUnavailable(views.Where(item => item.Row == view.Row && item.Column > view.Column && item.Column < spanStopView.Column));
                    }
                }
                else if (view.Model.SpanDirection == DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.SpanDirection.Vertical)
                {
                    if (view.Model.RowSpanBehavior == DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.SpanBehavior.Fixed)
                    {
                        // Same rule as the fixed horizontal case, applied down the column. For
                        // example, row 0 with RowSpan 2 hides row 1.
                        MarkUnavailable(views.Where(item => item.Column == view.Column && item.Row > view.Row && item.Row < view.Row + view.RowSpan));
                    }
                    else if (view.Model.RowSpanBehavior == DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.SpanBehavior.ToEnd)
                    {
                        MarkUnavailable(views.Where(item => item.Column == view.Column && item.Row > view.Row));
                    }
                    else if (view.Model.RowSpanBehavior == DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.SpanBehavior.UntilNextItem)
                    {
                        // The nearest lower cell in the column that has items ends the span and
                        // stays visible. If no such cell exists, every cell below is hidden.
                        CellTemplateView spanStopView = views.FirstOrDefault(item => item.Column == view.Column && item.Row > view.Row && item.CellHasItems);
                        if (spanStopView == null)
                            MarkUnavailable(views.Where(item => item.Column == view.Column && item.Row > view.Row));
                        else
                            MarkUnavailable(views.Where(item => item.Column == view.Column && item.Row > view.Row && item.Row < spanStopView.Row));
                    }
                }
            }
        }

        private static void MarkUnavailable(IEnumerable<CellTemplateView> views)
        {
            foreach (CellTemplateView view in views)
            {
                view.IsAvailable = false;
            }
        }
    }
}
