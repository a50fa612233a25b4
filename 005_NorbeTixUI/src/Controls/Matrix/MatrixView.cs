/*
 * Builds and shows a scrollable WPF matrix from an Output: trees of row and column dimensions plus
 * intersection data for their leaf pairs. Setting Data runs PrepareData, which fills the shared
 * MatrixInfo with header trees and cells. It then runs PreRender, which measures every cell and
 * header off-screen, assigns positions, and sizes the three template panels. The content panel
 * reports its visible area to Render, which waits briefly and then lets LazyRender rebuild visuals
 * only for headers and cells inside that area. The toggle methods change one header's size in
 * place, adjust the panel extents and force a redraw.
 */
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;

namespace NorbeTix.UI.Controls.Matrix
{
    /// <summary>
    /// The control hands out its Data through IProvider&lt;Output&gt; and itself as the
    /// ITableTemplateProvider. Its template must contain PART_Origin, PART_Columns, PART_Rows and
    /// PART_Content; until they exist, layout is skipped.
    /// </summary>
    public class MatrixView:ContentControl,
            Providers.IProvider<Output>,
            ITableTemplateProvider,
            IProvider<ITableTemplateProvider>
    {
        /// <summary>
        /// Debounce delay for Render: each new visible area restarts a timer of this length, so a
        /// burst of scroll events produces one LazyRender, for the last area only.
        /// </summary>
        private const int LazyEvaluationDelayMs = 5;       

        /// <summary>
        /// Every change to this property rebuilds the model and the layout through
        /// OnDataPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(Output), typeof(MatrixView), new PropertyMetadata(null, OnDataPropertyChanged));

        /// <summary>
        /// Applied by BuildCellVisual to cells whose DimensionType is not CalculatedRow; a null
        /// value leaves those cells without an explicit style.
        /// </summary>
        public static readonly DependencyProperty CellViewStyleProperty =
            DependencyProperty.Register("CellViewStyle", typeof(Style), typeof(MatrixView), new PropertyMetadata(null));

        /// <summary>
        /// Applied by BuildCellVisual to cells built from a CalculatedRow row or column.
        /// </summary>
        public static readonly DependencyProperty SummaryCellViewStyleProperty =
            DependencyProperty.Register("SummaryCellViewStyle", typeof(Style), typeof(MatrixView), new PropertyMetadata(null));

        /// <summary>
        /// Applied to row header visuals of normal dimensions; calculated ones use
        /// SummaryRowHeaderViewStyle.
        /// </summary>
        public static readonly DependencyProperty RowHeaderViewStyleProperty =
            DependencyProperty.Register("RowHeaderViewStyle", typeof(Style), typeof(MatrixView), new PropertyMetadata(null));

        public static readonly DependencyProperty ColumnHeaderViewStyleProperty =
            DependencyProperty.Register("ColumnHeaderViewStyle", typeof(Style), typeof(MatrixView), new PropertyMetadata(null));

        public static readonly DependencyProperty SummaryRowHeaderViewStyleProperty =
            DependencyProperty.Register("SummaryRowHeaderViewStyle", typeof(Style), typeof(MatrixView), new PropertyMetadata(null));

        public static readonly DependencyProperty SummaryColumnHeaderViewStyleProperty =
            DependencyProperty.Register("SummaryColumnHeaderViewStyle", typeof(Style), typeof(MatrixView), new PropertyMetadata(null));

        /// <summary>
        /// PrepareData must run before PreRender, because PreRender measures the cells and headers
        /// that PrepareData has just put into the matrix.
        /// </summary>
        protected static void OnDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mv = d as MatrixView;
            if (mv != null )
            {
                mv.PrepareData();
                mv.PreRender();
            }
        }

        public Output Data
        {
            get { return (Output)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public Style CellViewStyle
        {
            get { return (Style) GetValue(CellViewStyleProperty); }
            set { SetValue(CellViewStyleProperty, value); }
        }

        public Style SummaryCellViewStyle
        {
            get { return (Style) GetValue(SummaryCellViewStyleProperty); }
            set { SetValue(SummaryCellViewStyleProperty, value); }
        }

        public Style RowHeaderViewStyle
        {
            get { return (Style)GetValue(RowHeaderViewStyleProperty); }
            set { SetValue(RowHeaderViewStyleProperty, value); }
        }

        public Style ColumnHeaderViewStyle
        {
            get { return (Style)GetValue(ColumnHeaderViewStyleProperty); }
            set { SetValue(ColumnHeaderViewStyleProperty, value); }
        }

        public Style SummaryRowHeaderViewStyle
        {
            get { return (Style)GetValue(SummaryRowHeaderViewStyleProperty); }
            set { SetValue(SummaryRowHeaderViewStyleProperty, value); }
        }

        public Style SummaryColumnHeaderViewStyle
        {
            get { return (Style)GetValue(SummaryColumnHeaderViewStyleProperty); }
            set { SetValue(SummaryColumnHeaderViewStyleProperty, value); }
        }

        private MatrixPanel columnsPanel;
        private MatrixPanel rowsPanel;
        private MatrixPanel contentPanel;
        private Canvas originCanvas;
        private MatrixInfo matrix;
        /// <summary>
        /// Width of each row-header nesting level, indexed by HeaderInfo.Level and filled by
        /// MeasureMatrixOrigin; MeasureRow reads it, so the origin must be measured before the
        /// rows.
        /// </summary>
        private List<double> rowsWidth;       
        /// <summary>
        /// Height of each column-header nesting level, filled by MeasureMatrixOrigin; MeasureColumn
        /// sums its tail to stretch shallow leaf columns down to the bottom of the header area.
        /// </summary>
        private List<double> colsHeight;
        /// <summary>
        /// Set only at the end of PreRender and cleared by PrepareData; Render and UpdateExtends do
        /// nothing while it is false.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Last visible area passed to Render; setting it to Rect.Empty makes the next Render
        /// redraw even when the area has not changed.
        /// </summary>
        private Rect dirtyVisible;
        /// <summary>
        /// Created on the first Render and reused afterwards.
        /// </summary>
        DispatcherTimer renderTimer;
        /// <summary>
        /// One off-screen element reused to measure every header caption; the glyph visibility set
        /// by one measurement persists until it is changed, so each caller sets the glyphs before
        /// the caption.
        /// </summary>
        private HeaderUIElement headerElement;

        /// <summary>
        /// The same MatrixInfo instance is kept for the control's life; PrepareData clears and
        /// refills it on each Data change.
        /// </summary>
        public MatrixInfo MatrixInfo
        {
            get { return this.matrix; }
        }

        /// <summary>
        /// Copied into each header when it is built, so a change only shows after the next
        /// PrepareData.
        /// </summary>
        public bool ShowRemoveControl { get; set; }

        /// <summary>
        /// The size floors start at MIN_COL_WIDTH (42) and MIN_ROW_HEIGHT (21). ColumnDesiredWidth
        /// and RowDesiredHeight start at 0, so PreRender's viewport-based default applies only when
        /// a caller sets them to NaN.
        /// </summary>
        public MatrixView()
        {
            MinimumColumnWidth = MIN_COL_WIDTH;
            MinimumRowHeight = MIN_ROW_HEIGHT;
            matrix = new MatrixInfo() {MatrixView = this };
            headerElement = new HeaderUIElement();
            ItemsAcrossIntersection = 1;
        }        

        /// <summary>
        /// Can run more than once. The handlers are detached from the old content panel before the
        /// new one is looked up, so re-templating leaves no duplicate subscriptions.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            originCanvas = GetTemplateChild("PART_Origin") as Canvas;
            columnsPanel = GetTemplateChild("PART_Columns") as MatrixPanel;
            // Header panels scroll along one axis only; columns follow the content horizontally
            // and rows follow it vertically.
            if (columnsPanel!=null)
                columnsPanel.CanHorizontallyScroll = true;
            rowsPanel = GetTemplateChild("PART_Rows") as MatrixPanel;
            if (rowsPanel != null)
                rowsPanel.CanVerticallyScroll = true;
            if (contentPanel != null)
            {
                contentPanel.SizeChanged -= OnContentPanelSizeChanged;
                contentPanel.MouseLeftButtonUp -= OnContentPanelMouseLeftButtonUp;
            }
            // RenderAction is how the content panel asks for drawing. If Data was set before the
            // template existed, the earlier PreRender returned early, so it runs here on the data
            // PrepareData already built.
            contentPanel = GetTemplateChild("PART_Content") as MatrixPanel;
            if (contentPanel != null)
            {
                contentPanel.RenderAction = Render;
                contentPanel.SizeChanged += OnContentPanelSizeChanged;
                contentPanel.MouseLeftButtonUp += OnContentPanelMouseLeftButtonUp;
                if (Data != null)
                    PreRender();
            }
        }

        /// <summary>
        /// One click can raise both events: the plain cell under the pointer and, for rich cells,
        /// the item under the pointer.
        /// </summary>
        private void OnContentPanelMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var intersection = GetIntersectionData(e);
            if (intersection != null && IntersectionDataSelected != null)
                IntersectionDataSelected(intersection);
            var item = GetIntersectionItem(e);
            if (item != null && IntersectionItemSelected != null)
                IntersectionItemSelected(item);
        }

        void OnContentPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateExtends();
        }

        /// <summary>
        /// Keeps the header panels aligned with the content panel: the rows take the content's
        /// extent height and the columns its extent width. Each header panel is sized to the
        /// content viewport so they scroll in step.
        /// </summary>
        private void UpdateExtends()
        {
            if (initialized)
            {
                rowsPanel.Extent = new Size(rowsPanel.ExtentWidth, contentPanel.ExtentHeight);
                columnsPanel.Extent = new Size(contentPanel.ExtentWidth, columnsPanel.ExtentHeight);
                rowsPanel.Height = contentPanel.ViewportHeight;
                columnsPanel.Width = contentPanel.ViewportWidth;
            }
        }

        /// <summary>
        /// Hit test covering the origin corner and both header panels; the content area is not
        /// included.
        /// </summary>
        public bool PointIsInside(GlobalPoint point)
        {
            return point.IsInside(originCanvas)
                || point.IsInside(columnsPanel)
                || point.IsInside(rowsPanel);
        }
        #region MatrixBuilding
        /// <summary>
        /// Rebuilds the model in three passes: all row trees, then all column trees, then one cell
        /// for each leaf row and leaf column pair that has matching intersection data. The last
        /// pass scans the intersection list for every pair, so its cost grows with rows times
        /// columns times intersections.
        /// </summary>
        internal void PrepareData()
        {
            matrix.Clear();
            initialized = false;

            if (Data == null)
                return;

            // A null Rows or Columns array counts as empty, and null entries are skipped because
            // the builders return null for them.
            foreach (var rowDim in Data.Rows ?? new DataDimension[0])
            {
                var rowHeader = BuildRows(rowDim);
                if (rowHeader != null)
                {
                    matrix.AddRow(rowHeader);
                }
            }

            foreach (var colDim in Data.Columns ?? new DataDimension[0])
            {
                var colHeader = BuildColumns(colDim);
                if (colHeader != null)
                    matrix.AddColumn(colHeader);
            }

            foreach (var row in GetFinalHeaders(matrix.Rows))
            {
                // When intersection data is shown and not empty, each leaf row is flagged as a
                // cell collapser. MeasureRow then reserves room for that glyph.
                if (Data.ShowIntersectionData && Data.IntersectionData.Length > 0)
                {
                    row.IsCellCollapser = true;
                }

                foreach (var column in GetFinalHeaders(matrix.Columns))
                {
                    // Dimensions are compared with ==. If several intersections match, the first
                    // one wins; a pair with none gets no cell, and LazyRender leaves that spot
                    // empty.
                    var intersection = Data.IntersectionData.FirstOrDefault(i => i.Row == row.Dimension && i.Column == column.Dimension);
                    if (intersection == null) continue;

                    // Removes the suffix that MarkDataDimension appended while the headers were
                    // being built, so a matched calculated dimension gets back its bare name.
                    // After the first match, IsMarked is false and these calls do nothing.
                    UnmarkDataDimension(column.Dimension, column);
                    UnmarkDataDimension(row.Dimension, row);

                    var format = GetCellFormatString(column.Dimension, row.Dimension);

                    var data = new CellInfo(intersection, format);
                    // A cell counts as calculated when either of its leaf dimensions is, and that
                    // choice selects SummaryCellViewStyle in BuildCellVisual.
                    if (column.Dimension.DimensionType == DataDimensionType.CalculatedRow ||
                        row.Dimension.DimensionType == DataDimensionType.CalculatedRow)
                        data.DimensionType = DataDimensionType.CalculatedRow;
                    else
                        data.DimensionType = DataDimensionType.Normal;

                    data.OwningColumn = column;
                    data.OwningRow = row;
                    matrix.AddCell(data);
                }
            }
        }

        /// <summary>
        /// Walks up the column's parent chain to the first CellValueFormat, counting steps in
        /// columnLevel, then up the row's chain, no further than columnLevel steps. When both
        /// chains have a format, the nearer one wins. Example: the column's parent has "N2"
        /// (columnLevel 1) and the row's parent has "C" (rowLevel 1); they tie, so "C" is used only
        /// if the row dimension is CalculatedRow, else "N2". If neither chain has a format, the
        /// result is null.
        /// </summary>
        private static string GetCellFormatString(DataDimension colDimension, DataDimension rowDimension)
        {
            string format;

            string columnFormat = null;
            int columnLevel = 0;
            // Find the most specific Cell Value Format.
            DataDimension col_dim = colDimension;
            while (col_dim != null)
            {
                if (col_dim.CellValueFormat != null)
                {
                    columnFormat = col_dim.CellValueFormat;
                    break;
                }

                columnLevel++;
                col_dim = col_dim.Parent;
            }

            string rowFormat = null;
            int rowLevel = 0;
            DataDimension row_dim = rowDimension;
            while (row_dim != null)
            {
                if (row_dim.CellValueFormat != null)
                {
                    rowFormat = row_dim.CellValueFormat;
                    break;
                }

                rowLevel++;
                // rowLevel is raised before this test, so row ancestors at depths 0 through
                // columnLevel are checked. Example: if columnLevel is 0, only the row itself is
                // checked.
                if (rowLevel > columnLevel)
                {
                    // Don't go too far beyond.
                    break;
                }
                row_dim = row_dim.Parent;
            }

            if (columnFormat != null && rowFormat != null)
            {
                // The formats of both the row and column dimensions
                // are defined, now we need to find out the one that
                // is the most specific.
                if (columnLevel == rowLevel)
                {
                    // Column and row are both in the same "Level" so we need to switch depending
                    // on which is an aggregate.
                    if (rowDimension.DimensionType == DataDimensionType.CalculatedRow)
                        format = rowFormat;
                    else
                        format = columnFormat;
                }
                else if (columnLevel < rowLevel)
                    format = columnFormat;
                else
                    format = rowFormat;
            }
            else if (columnFormat != null)
                format = columnFormat;
            else
                format = rowFormat;

            return format;
        }

        /// <summary>
        /// Creates the root column header and, recursively, all its descendants. A null name
        /// becomes an empty caption.
        /// </summary>
        private ColumnHeaderInfo BuildColumns(DataDimension dimension)
        {
            if (dimension == null)
                return null;

            var header = matrix.BuildColumn(dimension.Name ?? string.Empty, dimension);
            header.ShowRemoveControl = this.ShowRemoveControl;

            MarkDataDimension(dimension, header);

            // Build children.
            if (dimension.Children != null && dimension.Children.Count > 0)
            {
                BuildChildren(dimension.Children, header);
            }
            return header;
        }

        /// <summary>
        /// Depth-first, keeping the child order of the dimension tree, which is the left-to-right
        /// order used by measurement.
        /// </summary>
        private void BuildChildren(IEnumerable<DataDimension> children, ColumnHeaderInfo parent)
        {
            foreach (var child in children)
            {
                var colHeader = matrix.BuildColumn(child.Name ?? string.Empty, child);
                colHeader.ShowRemoveControl = this.ShowRemoveControl;
                MarkDataDimension(child, colHeader);
                parent.AddColumn(colHeader);
                if (child.Children != null && child.Children.Count > 0)
                    BuildChildren(child.Children, colHeader);
            }
        }

        /// <summary>
        /// Row counterpart of BuildColumns: a root row header plus all its descendants, with a null
        /// name shown as an empty caption.
        /// </summary>
        private RowHeaderInfo BuildRows(DataDimension dimension)
        {
            if (dimension == null)
                return null;
            var header = matrix.BuildRow(dimension.Name ?? string.Empty, dimension);
            header.ShowRemoveControl = ShowRemoveControl;
            MarkDataDimension(dimension, header);
            if (dimension.Children != null && dimension.Children.Count > 0)
            {
                BuildChildren(dimension.Children, header);
            }
            return header;
        }

        /// <summary>
        /// Depth-first, keeping the child order of the dimension tree, which is the top-to-bottom
        /// order used by measurement.
        /// </summary>
        private void BuildChildren(IEnumerable<DataDimension> children, RowHeaderInfo parent)
        {
            foreach (var child in children)
            {
                var rowHeader = matrix.BuildRow(child.Name ?? string.Empty, child);
                rowHeader.ShowRemoveControl = ShowRemoveControl;
                MarkDataDimension(child, rowHeader);
                parent.AddRow(rowHeader);
                if (child.Children != null && child.Children.Count > 0)
                    BuildChildren(child.Children, rowHeader);
            }
        }

        /// <summary>
        /// Changes the Name of the DataDimension object inside Data itself, and only for
        /// CalculatedRow dimensions. The doubled braces in the format are escapes, so the appended
        /// suffix is the literal text {0}. IsMarked prevents a second append when the same
        /// dimension is marked again.
        /// </summary>
        private static void MarkDataDimension(DataDimension dimension, HeaderInfo header)
        {
            if (dimension.DimensionType != DataDimensionType.CalculatedRow)
                return;

            if (!IsMarked(dimension, header))
                dimension.Name = dimension.Name + string.Format("{{0}}", header.Id);
        }

        /// <summary>
        /// Strips that same {0} text from the name wherever it occurs, but only when the name
        /// currently ends with it.
        /// </summary>
        private static void UnmarkDataDimension(DataDimension dimension, HeaderInfo header)
        {
            if (IsMarked(dimension, header))
                dimension.Name = dimension.Name.Replace(string.Format("{{0}}", header.Id), string.Empty);
        }

        private static bool IsMarked(DataDimension dimension, HeaderInfo header)
        {
            if (dimension.DimensionType != DataDimensionType.CalculatedRow)
                return false;

            return dimension.Name.EndsWith(string.Format("{{0}}", header.Id));
        }

        /// <summary>
        /// Collects the leaves depth-first, in display order, ignoring collapse state; a header
        /// without children is its own leaf.
        /// </summary>
        private List<HeaderInfo> GetFinalHeaders(IEnumerable<HeaderInfo> headers)
        {
            var finalHeaders = new List<HeaderInfo>();
            foreach (var header in headers)
            {
                if (header.Children.Count > 0)
                    finalHeaders.AddRange(GetFinalHeaders(header.Children));
                else
                    finalHeaders.Add(header);
            }
            return finalHeaders;
        }
        #endregion
        #region MatrixRenderering
        #region Statements
        /// <summary>
        /// Lays out the whole matrix. It measures each cell's content off-screen and computes the
        /// origin corner size and the per-level sizes. It then positions every column and row
        /// header, optionally stretches the leaves to the viewport, and sets the panel extents. It
        /// returns early until all three template panels exist.
        /// </summary>
        private void PreRender()
        {
            if (rowsPanel == null || columnsPanel == null || contentPanel == null)
                return;

            IMeasureCell measureCell;
            if (Data != null && Data.ShowIntersectionData)
                measureCell = new CellRichView();
            else
                measureCell = new CellView();

            // CellDeferHelper keeps the measuring control in the origin canvas only for the
            // duration of this block.
            using (new CellDeferHelper(originCanvas, measureCell))
            {
                foreach (var cell in matrix.Cells)
                {
                    // The cell's item sizing settings are copied before SetCellData, because the
                    // measuring control reads them when it computes the cell size.
                    cell.ItemSizeMode = ItemSizeMode;
                    if (cell.ItemSizeMode == MatrixCellSizeMode.UseValue)
                    {
                        cell.ItemWidth = ItemWidth;
                        cell.ItemHeight = ItemHeight;
                    }
                    cell.ItemsPerRow = this.ItemsAcrossIntersection;
                    measureCell.SetCellData(cell);

                    // In Stretch mode a cell with items is as wide as its items across one line,
                    // capped at ItemsAcrossIntersection. Example: ItemWidth 30 with 5 items and 3
                    // across gives 90; with 2 items it gives 60.
                    if (cell.CellDisplayData.Count > 0 && ItemSizeMode == MatrixCellSizeMode.Stretch)
                    {
                        if (cell.CellDisplayData.Count < this.ItemsAcrossIntersection)
                            cell.Width = cell.ItemWidth * cell.CellDisplayData.Count;
                        else
                            cell.Width = cell.ItemWidth * this.ItemsAcrossIntersection;
                    }
                }
            }

            // Fresh lists each pass, so level sizes from earlier data do not leak in.
            // MeasureMatrixOrigin fills them before MeasureColumns and MeasureRows read them.
            rowsWidth = new List<double>();
            colsHeight = new List<double>();
            var matrixSize = MeasureMatrixOrigin();
            var columnsSize = MeasureColumns(0, 0, matrix.Columns);
            var rowsSize = MeasureRows(0, 0, matrix.Rows);
            var viewPortWidth = contentPanel.ViewportWidth;
            var viewPortHeight = contentPanel.ViewportHeight;
            // Adding origin column and row size to content only when there's not empty space for them
            if (contentPanel.Tag == null)
            {
                viewPortWidth -= matrixSize.Width;
                viewPortHeight -= matrixSize.Height;
            }

            // NaN means "derive from the viewport": 98% of it, rounded. Example: 800 available
            // minus a 200 wide origin gives 600, so columns get 588.
            if(ColumnSizeMode == MatrixCellSizeMode.UseValue && double.IsNaN(ColumnDesiredWidth))
                ColumnDesiredWidth = Math.Round(viewPortWidth * 98 / 100);

            if (RowSizeMode == MatrixCellSizeMode.UseValue && double.IsNaN(RowDesiredHeight))
                RowDesiredHeight = Math.Round(viewPortHeight * 98 / 100);

            // Only when the columns are narrower than the available width. If a vertical scrollbar
            // is taken into account, its width plus 4 is kept free. StretchHeaders then widens the
            // narrow leaf columns.
            if (ColumnSizeMode == MatrixCellSizeMode.Stretch && columnsSize.Width < viewPortWidth)
            {
                
                ScrollBar sc = null;
                if (viewPortHeight > contentPanel.ViewportHeight)
                    sc = contentPanel.VerticalScrollbar;
                
                columnsSize.Width = viewPortWidth - (sc != null ? sc.Width + 4: 0);
                StretchHeaders(MatrixInfo.GetFinalColumns(), viewPortWidth, true);
            }

            // Row counterpart: short rows are stretched to fill the height, keeping room for a
            // horizontal scrollbar when one is taken into account.
            if (RowSizeMode == MatrixCellSizeMode.Stretch && rowsSize.Height < contentPanel.ViewportHeight)
            {
                ScrollBar sc = null;
                if (viewPortWidth > contentPanel.ViewportWidth)
                    sc = contentPanel.HorizontalScrollbar;
                
                rowsSize.Height = viewPortHeight - (sc != null ? sc.Height +4 : 0);
                StretchHeaders(MatrixInfo.GetFinalRows(), viewPortHeight, false);
            }
            // The rows panel is as wide as the origin and as tall as all rows. The columns panel
            // is as wide as all columns and as tall as the origin. The content panel uses the
            // columns' width and the rows' height.
            rowsPanel.Extent = new Size(matrixSize.Width, rowsSize.Height);
            columnsPanel.Extent = new Size(columnsSize.Width, matrixSize.Height);
            rowsPanel.MinWidth = matrixSize.Width;
            columnsPanel.MinHeight = matrixSize.Height;
            contentPanel.Extent = new Size(columnsSize.Width, rowsSize.Height);
            // With no ScrollOwner the panels are given their full extent as size, so the
            // surrounding layout shows the whole matrix.
            if (contentPanel.ScrollOwner == null)
            {
                columnsPanel.Width = columnsPanel.ExtentWidth;
                columnsPanel.Height = matrixSize.Height;
                rowsPanel.Height = rowsPanel.ExtentHeight;
                rowsPanel.Width = matrixSize.Width;
                contentPanel.Width = contentPanel.ExtentWidth;
                contentPanel.Height = contentPanel.ExtentHeight;
            }
            contentPanel.Tag = true;
            // Resetting dirtyVisible makes the next Render draw even if the visible area is
            // unchanged since the previous data.
            dirtyVisible = Rect.Empty;
            initialized = true;
            contentPanel.Refresh();
        }

        /// <summary>
        /// Called by the content panel with its visible area. Repeated calls within
        /// LazyEvaluationDelayMs restart the timer, so only the last area is drawn.
        /// </summary>
        private void Render(Rect viewArea)
        {
            if (!initialized)
                return;
            
            if (dirtyVisible == viewArea)
                return; // No changes in the visual area.
            dirtyVisible = viewArea;
            if (renderTimer == null)
            {
                renderTimer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMilliseconds(LazyEvaluationDelayMs)
                };
                renderTimer.Tick += LazyRender;
            }

            if (renderTimer.IsEnabled)
                renderTimer.Stop();
            renderTimer.Start();
        }
        #endregion

        /// <summary>
        /// Stopping the timer makes each Start a single shot. Every panel is cleared and refilled
        /// with only the visible headers and cells.
        /// </summary>
        private void LazyRender(object sender, EventArgs e)
        {
            renderTimer.Stop();

            var visibleArea = this.dirtyVisible;

            originCanvas.Children.Clear();
            columnsPanel.Clear();
            rowsPanel.Clear();
            contentPanel.Clear();

            // Viewports are widened by one small scroll step so that a header only partly scrolled
            // in is still drawn. The column viewport spans the full panel height, and the row
            // viewport the full panel width.
            var columnsViewport = new Rect(visibleArea.X, 0, columnsPanel.ViewportWidth + contentPanel.SmallScrollIncrement.Width, columnsPanel.ViewportHeight);
            var rowsViewport = new Rect(0, visibleArea.Y, rowsPanel.ViewportWidth, rowsPanel.ViewportHeight + contentPanel.SmallScrollIncrement.Height);
            
            var columns = GetVisibleHeaders(columnsViewport, matrix.Columns);
            var rows = GetVisibleHeaders(rowsViewport, matrix.Rows);

            var unusedCells = new List<CellInfo>();
            var emptyCells = new List<CellInfo>();
            foreach (var column in columns)
            {
                var columnHeader = column as ColumnHeaderInfo;
                var columnVisual = BuildColumnHeaderVisual(columnHeader);
                columnsPanel.AddChild(columnVisual);
                // Cells belong to their column. A cell is drawn only if its row is visible too, or
                // if it has no owning row.
                foreach (var cellInfo in columnHeader.Cells)
                {
                    if (cellInfo.OwningRow != null && !rows.Contains(cellInfo.OwningRow))
                        continue;
                    contentPanel.AddChild(BuildCellVisual(cellInfo));
                }
            }
            foreach (var row in rows)
            {
                var rowHeader = row as RowHeaderInfo;
                var rowVisual = BuildRowHeaderVisual(rowHeader);
                rowsPanel.AddChild(rowVisual);
            }
            // The leaves under a collapsed header are never visible, so each collapsed header gets
            // a placeholder with only one side set. The loop below turns it into real cells.
            foreach (var collapsedColumn in columns.Where(item => item.IsCollapsed))
            {
                var info = collapsedColumn as ColumnHeaderInfo;
                unusedCells.Add(new CellInfo(){OwningColumn = info});
            }
            foreach (var collapsedRow in rows.Where(item => item.IsCollapsed))
            {
                var info = collapsedRow as RowHeaderInfo;
                unusedCells.Add(new CellInfo() { OwningRow = info });
            }

            // Each placeholder is paired with every visible header on the other axis that is
            // collapsed or a leaf. The emptyCells lookup stops a collapsed row and a collapsed
            // column from both adding the same pair.
            foreach (var cell in unusedCells)
            {
                if (cell.OwningRow == null)
                {
                    foreach (var r in rows)
                    {
                        var rowHeaderInfo = r as RowHeaderInfo;
                        var exists = emptyCells.Where(item => item.OwningRow == rowHeaderInfo && item.OwningColumn == cell.OwningColumn).FirstOrDefault();
                        if (exists != null)
                            continue;
                        if (rowHeaderInfo.IsCollapsed || rowHeaderInfo.Children.Count == 0)
                        {
                            emptyCells.Add(new CellInfo() {OwningRow = rowHeaderInfo,OwningColumn = cell.OwningColumn});
                        }
                    }
                }
                if (cell.OwningColumn == null)
                {
                    foreach (var c in columns)
                    {
                        var columnHeaderInfo = c as ColumnHeaderInfo;
                        var exists = emptyCells.Where(item => item.OwningRow == cell.OwningRow && item.OwningColumn == columnHeaderInfo).FirstOrDefault();
                        if (exists != null)
                            continue;
                        if (columnHeaderInfo.IsCollapsed || columnHeaderInfo.Children.Count == 0)
                        {
                            emptyCells.Add(new CellInfo() { OwningRow = cell.OwningRow, OwningColumn = columnHeaderInfo });
                        }
                    }
                }
            }
            foreach (var cell in emptyCells)
            {
                if (cell.OwningRow != null && cell.OwningColumn != null)
                {
                    // The column's calculator is preferred over the row's. Its inputs are the
                    // values of all cells under both headers, with missing values counted as 0; a
                    // null result leaves the caption unset. Without a calculator the caption is
                    // the total DataRowCount. Example: counts 2 and 4 give "6".
                    var calculator = cell.OwningColumn.Dimension.Calculator;
                    if (calculator == null)
                        calculator = cell.OwningRow.Dimension.Calculator;
                    if (calculator != null)
                    {
                        var value = calculator.Calculate(MatrixInfo.GetAllCells(cell.OwningRow, cell.OwningColumn).Select(item => item.Value.HasValue ? item.Value.Value : 0), null);
                        if (value.HasValue)
                            cell.Caption = value.Value.ToString();
                    }
                    else
                    {
                        var value = MatrixInfo.GetAllCells(cell.OwningRow, cell.OwningColumn).Sum(item => item.DataRowCount);
                        cell.Caption = value.ToString();
                    }
                    contentPanel.AddChild(BuildCellVisual(cell));
                }
            }
            // One border around the whole content extent. The extra pixel lets its 1-pixel edge
            // enclose the far cell edges. It is only added when something was drawn.
            if (contentPanel.Content.Children.Count > 0)
            {
                var rectangle = new Border()
                {
                    Width = contentPanel.ExtentWidth + 1,
                    Height = contentPanel.ExtentHeight + 1,
                    BorderThickness = new Thickness(1),
                    BorderBrush = matrix.CellBorderBrush
                };
                Canvas.SetLeft(rectangle,0);
                Canvas.SetTop(rectangle,0);
                contentPanel.AddChild(rectangle);
            }
        }

        /// <summary>
        /// The style is chosen on every build, so changing a style property takes effect at the
        /// next LazyRender.
        /// </summary>
        private FrameworkElement BuildCellVisual(CellInfo cell)
        {
            var view = cell.BuildVisual();
            if (cell.DimensionType == DataDimensionType.CalculatedRow)
                view.Style = SummaryCellViewStyle;
            else
                view.Style = CellViewStyle;
            return view;
        }

        /// <summary>
        /// Builds the visual for a column header and assigns the summary or normal column style
        /// according to the dimension type.
        /// </summary>
        private HeaderInfoView BuildColumnHeaderVisual(HeaderInfo header)
        {
            var view = header.BuildVisual(false);
            if (header.Dimension.DimensionType == DataDimensionType.CalculatedRow)
                view.Style = SummaryColumnHeaderViewStyle;
            else
                view.Style = ColumnHeaderViewStyle;
            return view;
        }

        /// <summary>
        /// Row counterpart of BuildColumnHeaderVisual, choosing between SummaryRowHeaderViewStyle
        /// and RowHeaderViewStyle.
        /// </summary>
        private HeaderInfoView BuildRowHeaderVisual(HeaderInfo header)
        {
            var view = header.BuildVisual(false);
            if (header.Dimension.DimensionType == DataDimensionType.CalculatedRow)
                view.Style = SummaryRowHeaderViewStyle;
            else
                view.Style = RowHeaderViewStyle;
            return view;
        }

        /// <summary>
        /// Computes the origin corner: its height is the sum of the column-level heights and its
        /// width the sum of the row-level widths. Each level is sized from the caption with the
        /// most characters at that level, not the widest rendered one, and is floored at
        /// MinimumRowHeight. A level with no header adds 0.
        /// </summary>
        private Rect MeasureMatrixOrigin()
        {
            double width = 0;
            double height = 0;

            int maxRowDepth = 0;
            HeaderInfo tempHeader = null;
            var headers = matrix.GetAllColumns(out maxRowDepth);
            for (var index = 0; index <= maxRowDepth; index++)
            {
                var currHeight = 0d;
                tempHeader = headers.Where(hi => hi.Level == index).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (tempHeader != null)
                {
                    headerElement.SetCollapsable(tempHeader.Children.Count > 1);
                    headerElement.Caption = tempHeader.Caption;
                    currHeight = Math.Max(MinimumRowHeight, headerElement.DesiredSize.Height);
                }
                colsHeight.Add(currHeight);
                height += currHeight;
            }

            maxRowDepth = 0;
            headers = matrix.GetAllRows(out maxRowDepth);
            for (var index = 0; index <= maxRowDepth; index++)
            {
                var currWidth = 0d;
                tempHeader = headers.Where(hi => hi.Level == index).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (tempHeader != null)
                {
                    headerElement.SetCollapsable(tempHeader.Children.Count > 1);
                    headerElement.Caption = tempHeader.Caption;
                    currWidth = Math.Max(MinimumRowHeight, headerElement.DesiredSize.Width);
                }
                // When some header at this level has more than one child, its longest caption is
                // measured again with the toggle glyph shown, and that result replaces the width
                // from the first pass. Example: "Product line" (one child) and "Store" (three
                // children) give the width of "Store" plus glyph.
                tempHeader = headers.Where(hi => hi.Level == index && hi.Children.Count > 1).OrderByDescending(hi => hi.Caption.Length).FirstOrDefault();
                if (tempHeader != null)
                {
                    headerElement.SetCollapsable(tempHeader.Children.Count > 1);
                    headerElement.Caption = tempHeader.Caption;
                    currWidth = Math.Max(MinimumRowHeight, headerElement.DesiredSize.Width);
                }
                rowsWidth.Add(currWidth);
                width += currWidth;
            }
            return new Rect(0, 0, width, height);
        }

        /// <summary>
        /// Places siblings left to right from offsetX and returns their total width and tallest
        /// height. An empty list returns (0, 0), which MeasureColumn reads as "no children". A
        /// zero-width column stops the loop, so later siblings keep their earlier positions and are
        /// not counted.
        /// </summary>
        private Size MeasureColumns(double offsetX,double offsetY, IEnumerable<HeaderInfo> columns)        
        {
            double totalWidth = 0;
            double maxHeaderHeight = 0;
            foreach (var current in columns)
            {                
                if (0 == MeasureColumn(offsetX, offsetY, current).Width)
                {
                    break; // Stop all measurements
                }
                offsetX += current.Width;
                totalWidth += current.Width;
                maxHeaderHeight = Math.Max(maxHeaderHeight, current.Height);
            }
            return new Size(totalWidth, maxHeaderHeight);
        }

        /// <summary>
        /// Sets one column header's position and size, then its children's below it. Width comes
        /// from ColumnDesiredWidth in UseValue mode. Otherwise it is the largest of the mode's
        /// floor, the caption width and the widest cell. Height is the row floor or the caption
        /// height.
        /// </summary>
        private Size MeasureColumn(double offsetX, double offsetY, HeaderInfo headerInfo)
        {
            var totalSize = new Size();
            double? maxWidth = null;
            if (headerInfo.Cells.Count > 0)
            {
                maxWidth = headerInfo.Cells.Max(c => c.Width);
            }
            // The glyph must be set before Caption, because the Caption setter measures
            // immediately.
            headerElement.SetCollapsable(headerInfo.Children.Count > 1);
            headerElement.Caption = headerInfo.Caption;
            
            headerInfo.X = offsetX;
            headerInfo.Y = offsetY;
            if (ColumnSizeMode == MatrixCellSizeMode.UseValue)
            {
                headerInfo.Width = Math.Max(ColumnDesiredWidth, maxWidth ?? 0);
            }
            else
            {
                headerInfo.Width = Math.Max(ColumnSizeMode == MatrixCellSizeMode.UseMinimum ? MinimumColumnWidth : MIN_COL_WIDTH, headerElement.DesiredSize.Width);
                headerInfo.Width = Math.Max(headerInfo.Width, maxWidth ?? 0);
            }

            headerInfo.Height = Math.Max(RowSizeMode == MatrixCellSizeMode.UseMinimum ? MinimumRowHeight : MIN_ROW_HEIGHT, headerElement.DesiredSize.Height);

            offsetY += headerInfo.Height;

            var children = headerInfo.Children;
            totalSize = MeasureColumns(offsetX, offsetY, children);

            // A parent grows to fit its children. If the parent is wider, each child gets
            // ceil(parent / count) and the parent is rounded up to match. Example: parent 100 with
            // 3 children totalling 90 gives 34 each and a parent of 102. MinWidth keeps the
            // parent's own width before the children were counted.
            if (totalSize.Width > 0) // Header has children
            {
                headerInfo.MinWidth = headerInfo.Width;
                headerInfo.Width = Math.Max(headerInfo.Width, totalSize.Width);
                if (totalSize.Width < headerInfo.Width) // The summary of children width is less than header width
                {
                    var childrenCount = children.Count();
                    var newWidth = Math.Ceiling(headerInfo.Width / childrenCount);
                    if (newWidth < headerInfo.Width)
                        headerInfo.Width = newWidth * childrenCount;
                    MakeSameWidth(headerInfo.X, newWidth, children);
                }
            }
            // A leaf above the deepest level is stretched down by the heights of all deeper
            // levels. Example: colsHeight [24, 24, 24] and a level-0 leaf of 24 gives 72.
            if (totalSize.Height == 0 && headerInfo.Level < colsHeight.Count - 1) // There's no children, so fill all empty space
            {
                var height = colsHeight.Skip(headerInfo.Level + 1).Sum();
                headerInfo.MinHeight = headerInfo.Height = headerInfo.Height + height;
            }
            // A parent's height includes its tallest child subtree, so its Bound covers all of its
            // descendants.
            if (headerInfo.Children.Count > 0) // Header has children
            {
                headerInfo.MinHeight = headerInfo.Height = headerInfo.Height + totalSize.Height;
            }
            return new Size(headerInfo.Width, headerInfo.Height);
        }

        /// <summary>
        /// Stacks siblings top to bottom from offsetY and returns the widest width and the total
        /// height. A zero-height row stops the loop the same way as in MeasureColumns.
        /// </summary>
        internal Size MeasureRows(double offsetX,double offsetY, IEnumerable<HeaderInfo> rows)        
        {
            double totalHeight = 0;
            double maxHeaderWidth = 0;
            foreach (var current in rows)
            {
                if (0 == MeasureRow(offsetX, offsetY, current).Height)
                {
                    break; // Stop all measurements
                }
                offsetY += current.Height;
                totalHeight += current.Height;
                maxHeaderWidth = Math.Max(maxHeaderWidth, current.Width);
            }
            return new Size(maxHeaderWidth, totalHeight);
        }

        /// <summary>
        /// Sets one row header's position and size, then its children's to the right of it. Width
        /// is fixed per level from rowsWidth, so Level must be below rowsWidth.Count. Height is the
        /// largest of the floor, the caption height, the tallest cell and, in UseValue mode,
        /// RowDesiredHeight. ToggleCells calls this again for a single header.
        /// </summary>
        internal Size MeasureRow(double offsetX, double offsetY, HeaderInfo headerInfo)
        {
            var totalSize = new Size();
            double? maxHeight = null;

            if (headerInfo.Cells.Count > 0)
                maxHeight = headerInfo.Cells.Max(c => c.Height);

            // Both glyphs are set before Caption, whose setter measures.
            headerElement.SetCellCollapser(headerInfo.IsCellCollapser);
            headerElement.SetCollapsable(headerInfo.Children.Count > 1);
            headerElement.Caption = headerInfo.Caption;

            headerInfo.X = offsetX;
            headerInfo.Y = offsetY;

            headerInfo.Width = rowsWidth[headerInfo.Level];

            headerInfo.Height = Math.Max(RowSizeMode == MatrixCellSizeMode.UseMinimum ? MinimumRowHeight : MIN_ROW_HEIGHT, headerElement.DesiredSize.Height);
            headerInfo.Height = Math.Max(headerInfo.Height, maxHeight ?? 0);
            headerInfo.Height = Math.Max(headerInfo.Height, RowSizeMode == MatrixCellSizeMode.UseValue ? RowDesiredHeight : headerInfo.Height);

            
            
            offsetX += headerInfo.Width;
            var children = headerInfo.Children;
            totalSize = MeasureRows(offsetX, offsetY, children);
            // Same redistribution as in MeasureColumn, along the vertical axis: children share
            // ceil(parent / count) each when the parent is taller than they are.
            if (totalSize.Height > 0) // Header has children
            {
                headerInfo.MinHeight = headerInfo.Height;
                headerInfo.Height = Math.Max(headerInfo.Height, totalSize.Height);
                if (totalSize.Height < headerInfo.Height)
                {
                    var childrenCount = children.Count();
                    var newHeight = Math.Ceiling(headerInfo.Height / childrenCount);
                    if(newHeight < headerInfo.Height)
                        headerInfo.Height = newHeight * childrenCount;
                    MakeSameHeight(headerInfo.Y, newHeight, children);
                }
            }

            // A leaf above the deepest level takes the widths of all deeper levels, so it reaches
            // the content area.
            if (totalSize.Height == 0 && headerInfo.Level < rowsWidth.Count - 1)
            {
                var width = rowsWidth.Skip(headerInfo.Level + 1).Sum();
                headerInfo.MinWidth = headerInfo.Width = headerInfo.Width + width;
            }
            if (headerInfo.Children.Count > 0)
            {
                headerInfo.MinWidth = headerInfo.Width = headerInfo.Width + totalSize.Width;
            }
            
            return new Size(headerInfo.Width, headerInfo.Height);
        }

        /// <summary>
        /// Lays the given headers side by side at one width. Only direct children are moved; deeper
        /// descendants keep their positions.
        /// </summary>
        private void MakeSameWidth(double offsetX, double width, IEnumerable<HeaderInfo> headers)
        {
            foreach (HeaderInfo current in headers)
            {
                current.X = offsetX;
                current.Width = width;
                offsetX += width;
            }
        }

        /// <summary>
        /// Stacks the given headers at one height. Only direct children are moved; deeper
        /// descendants keep their positions.
        /// </summary>
        private void MakeSameHeight(double offsetY, double height, IEnumerable<HeaderInfo> headers)
        {
            foreach (HeaderInfo current in headers)
            {
                current.Y = offsetY;
                current.Height = height;
                offsetY += height;
            }
        }

        /// <summary>
        /// Fills the available space with leaf headers. Leaves that are already at least an equal
        /// share keep their size, and the rest split what remains. Example: 600 across leaves of
        /// 100, 200, 120 and 80: the share is 150, the 200 keeps its size, and the other three
        /// become (600 - 200) / 3 ≈ 133.3 each. If no leaf is below the share, nothing changes.
        /// </summary>
        private void StretchHeaders(List<HeaderInfo> headers, double space, bool horizontal)
        {
            if (headers.Count == 0)
                return;
            var newSize = space / headers.Count;
            double totalSize = 0;
            var displaceIndexes = new List<int>();
            for (int i = 0; i < headers.Count; i++)
            {
                if (horizontal)
                {
                    if (headers[i].Width < newSize)
                        displaceIndexes.Add(i);
                    else
                        totalSize += headers[i].Width;
                }else
                {
                    if (headers[i].Height < newSize)
                        displaceIndexes.Add(i);
                    else
                        totalSize += headers[i].Height;
                }                
            }
            if (displaceIndexes.Count > 0)
            {
                newSize = (space - totalSize) / displaceIndexes.Count;
                double dWidth = 0, dHeight = 0;
                for (int i = 0; i < headers.Count; i++)
                {
                    var current = headers[i];
                    if(displaceIndexes.Contains(i))
                    {
                        // Each resized leaf passes its size change to UpdateNext and UpdateParent,
                        // and its direct children are re-laid at the new size. The offset on the
                        // other axis stays 0.
                        var diff = horizontal ? (newSize - current.Width) : (newSize - current.Height);
                        if (horizontal)
                        {
                            dWidth += diff;
                            current.Width = newSize;
                            MakeSameWidth(current.X, current.Width, current.Children);
                            current.UpdateNext(diff, dHeight);
                            current.UpdateParent(diff, dHeight);

                        }
                        else
                        {
                            dHeight += diff;
                            current.Height = newSize;
                            MakeSameHeight(current.Y, current.Height, current.Children);
                            current.UpdateNext(dWidth, diff);
                            current.UpdateParent(dWidth, diff);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns headers whose Bound overlaps the viewport with a positive area, each parent
        /// before its children. The area checks exclude headers that only touch the viewport edge.
        /// Children are searched only under overlapping headers.
        /// </summary>
        private static List<HeaderInfo> GetVisibleHeaders(Rect viewport, IEnumerable<HeaderInfo> headers)
        {
            var visibleList = new List<HeaderInfo>();
            foreach (HeaderInfo current in headers)
            {
                var intersectRect = viewport;
                intersectRect.Intersect(current.Bound);
                if (!intersectRect.IsEmpty && intersectRect.Height > 0 && intersectRect.Width > 0)
                {
                    visibleList.Add(current);
                    if (!current.IsCollapsed)  // Don't go further to the header children since they're sure invisible
                    {
                        var visibleChildren = GetVisibleHeaders(viewport, current.Children);
                        if (visibleChildren.Count > 0)
                            visibleList.AddRange(visibleChildren);
                    }
                }
            }
            return visibleList;
        }
        #endregion

        /// <summary>
        /// Converts the click to content coordinates by adding the scroll offsets, then returns a
        /// copy of the first plain cell view whose box contains that point, edges included. Returns
        /// null when no cell was hit.
        /// </summary>
        private IntersectionData GetIntersectionData(MouseButtonEventArgs e)
        {
            var mousePosition = new GlobalPoint(e);
            var point = mousePosition.GetPoint(contentPanel);
            point.X += contentPanel.HorizontalOffset;
            point.Y += contentPanel.VerticalOffset;
            var rect = new Rect(point, point);
            CellInfoView cell = null;
            var children = contentPanel.GetChildren<CellInfoView>();
            foreach (var c in children)
            {
                var rectIntersect = rect;
                var cellRect = new Rect(Canvas.GetLeft(c),Canvas.GetTop(c),c.Width,c.Height);
                rectIntersect.Intersect(cellRect);
                if (!rectIntersect.IsEmpty)
                {
                    cell = c;
                    break;
                }
            }
            if (cell != null)
            {
                return new IntersectionData()
                    {
                        Row = cell.CellInfo.Row,
                        Column = cell.CellInfo.Column,
                        ComputedValue = cell.CellInfo.ComputedValue,
                        DataRowCount = cell.CellInfo.DataRowCount
                    };
            }
            return null;
        }

        /// <summary>
        /// Finds the first rich cell containing the click, then the first RichCellItem inside it
        /// that contains the pointer. If that cell has no such item, it returns null without
        /// checking other cells.
        /// </summary>
        private RichCellItem GetIntersectionItem(MouseButtonEventArgs e)
        {
            var mousePosition = new GlobalPoint(e);
            var point = mousePosition.GetPoint(contentPanel);
            point.X += contentPanel.HorizontalOffset;
            point.Y += contentPanel.VerticalOffset;
            var rect = new Rect(point, point);

            CellInfoRichView cell = null;
            var children = contentPanel.GetChildren<CellInfoRichView>();
            foreach (var c in children)
            {
                var rectIntersect = rect;
                var cellRect = new Rect(Canvas.GetLeft(c), Canvas.GetTop(c), c.Width, c.Height);
                rectIntersect.Intersect(cellRect);
                if (!rectIntersect.IsEmpty)
                {
                    cell = c;
                    foreach (var item in c.GetVisualDescendants().OfType<RichCellItem>())
                    {
                        if (mousePosition.IsInside(item))
                        {
                            return item;
                        }
                    }
                    break;
                }
            }
            return null;
        }
        /// <summary>
        /// Measures the header's Bound before and after the toggle and applies the width change to
        /// the content and column extents. Example: collapsing from 300 to 60 wide shrinks both by
        /// 240. dirtyVisible is reset so the next Render redraws.
        /// </summary>
        public void ToggleColumnHeader(HeaderInfo header)
        {
            var oldRect = header.Bound;
            ToggleHeader(header);
            var newRect = header.Bound;
            var diffWidth = newRect.Width - oldRect.Width;
            contentPanel.Extent = new Size(contentPanel.ExtentWidth + diffWidth, contentPanel.ExtentHeight);
            columnsPanel.Extent = new Size(contentPanel.ExtentWidth, columnsPanel.ExtentHeight);
            if (contentPanel.ScrollOwner == null)
            {
                columnsPanel.Width = columnsPanel.ExtentWidth;
                contentPanel.Width = contentPanel.ExtentWidth;
            }
            dirtyVisible = Rect.Empty;
            contentPanel.Refresh();
        }

        /// <summary>
        /// Row counterpart: the height change of the toggled header is applied to the content and
        /// row extents, and dirtyVisible is reset to force a redraw.
        /// </summary>
        public void ToggleRowHeader(HeaderInfo header)
        {
            var oldRect = header.Bound;
            ToggleHeader(header);
            var newRect = header.Bound;
            var diffHeight = newRect.Height - oldRect.Height;
            contentPanel.Extent = new Size(contentPanel.ExtentWidth, contentPanel.ExtentHeight + diffHeight);
            rowsPanel.Extent = new Size(rowsPanel.ExtentWidth, contentPanel.ExtentHeight);
            if (contentPanel.ScrollOwner == null)
            {
                rowsPanel.Height = rowsPanel.ExtentHeight;
                contentPanel.Height = contentPanel.ExtentHeight;
            }
            dirtyVisible = Rect.Empty;
            contentPanel.Refresh();
        }

        private void ToggleHeader(HeaderInfo header)
        {
            if (header.IsCollapsed)
                header.Expand();
            else
                header.Collapse();
        }

        /// <summary>
        /// Flips the header's cell collapse state. When intersection data is shown, it measures
        /// each of the header's cells again; Data is read only when the header has cells. It then
        /// measures the row again at its current position. Example: old height 120 and new height
        /// 40 give diff 80, so the following headers and the extents move up by 80.
        /// </summary>
        public void ToggleCells(HeaderInfo header)
        {
            var oldSize = new Size(header.Width, header.Height);
            header.AreCellsCollapsed = !header.AreCellsCollapsed;
            if (header.Cells.Count > 0 && Data.ShowIntersectionData)
            {
                IMeasureCell measureCell = new CellRichView();
                using (new CellDeferHelper(originCanvas, measureCell))
                {
                    foreach (var cell in header.Cells)
                    {
                        cell.ItemSizeMode = ItemSizeMode;
                        if (cell.ItemSizeMode == MatrixCellSizeMode.UseValue)
                        {
                            cell.ItemWidth = ItemWidth;
                            cell.ItemHeight = ItemHeight;
                        }
                        else
                        {
                            // Outside UseValue mode the item sizes are reset to NaN so the
                            // measuring control picks them.
                            cell.ItemWidth = double.NaN;
                            cell.ItemHeight = double.NaN;
                        }
                        cell.ItemsPerRow = this.ItemsAcrossIntersection;
                        measureCell.SetCellData(cell);
                        cell.Height = measureCell.DesiredSize.Height;
                        cell.Width = measureCell.DesiredSize.Width;
                    }
                }
            }
            var newSize = MeasureRow(header.X, header.Y, header);
            if (newSize != oldSize)
            {
                var diff = oldSize.Height - newSize.Height;
                header.UpdateNext(0, -diff);
                header.UpdateParent(0, -diff);
                contentPanel.Extent = new Size(contentPanel.ExtentWidth, contentPanel.ExtentHeight - diff);
                rowsPanel.Extent = new Size(rowsPanel.ExtentWidth, rowsPanel.ExtentHeight - diff);
                if (contentPanel.ScrollOwner == null)
                {
                    rowsPanel.Height = rowsPanel.ExtentHeight;
                    contentPanel.Height = contentPanel.ExtentHeight;
                }
                contentPanel.Refresh();
                // Redraws at once instead of waiting for the timer.
                LazyRender(null, EventArgs.Empty);

                // When the matrix shrank while scrolled down, the vertical offset is reduced by
                // the removed height.
                if (contentPanel.VerticalOffset > 0 && diff > 0)
                    contentPanel.SetVerticalOffset(contentPanel.VerticalOffset - diff);
            }
        }

        #region Intersection
        /// <summary>
        /// Number of items per line in a rich cell; also caps the width of Stretch cells in
        /// PreRender. Defaults to 1.
        /// </summary>
        public int ItemsAcrossIntersection { get; set; }
        #endregion

        #region Size policies
        /// <summary>
        /// UseValue uses ColumnDesiredWidth or RowDesiredHeight; UseMinimum floors at
        /// MinimumColumnWidth or MinimumRowHeight; Stretch widens short layouts to the viewport;
        /// any other value floors at the constants below.
        /// </summary>
        public MatrixCellSizeMode ColumnSizeMode { get; set; }
        public MatrixCellSizeMode RowSizeMode { get; set; }
        private const int MIN_COL_WIDTH = 42;
        private const int MIN_ROW_HEIGHT = 21;
        public double MinimumColumnWidth { get; set; }
        public double MinimumRowHeight { get; set; }
        /// <summary>
        /// NaN asks PreRender to use 98% of the available viewport size.
        /// </summary>
        public double ColumnDesiredWidth { get; set; }
        public double RowDesiredHeight { get; set; }
        /// <summary>
        /// In UseValue mode PreRender and ToggleCells copy ItemWidth and ItemHeight into every cell
        /// before measuring; in Stretch mode PreRender sets each cell's width from its item count.
        /// </summary>
        public MatrixCellSizeMode ItemSizeMode { get; set; }
        public double ItemWidth { get; set; }
        public double ItemHeight { get; set; }        
        #endregion

        #region Selection        
        #region row markup
        /// <summary>
        /// Callbacks for the Show and Hide methods below; when one is null, the matching method
        /// does nothing.
        /// </summary>
        public Action<DataDimension> ShowRowDimensionHandler { get; set; }
        
        public Action<DataDimension> HideRowDimensionHandler { get; set; }

        public Action<DataDimension> ShowColumnDimensionHandler { get; set; }
        
        public Action<DataDimension> HideColumnDimensionHandler { get; set; }

        public void ShowRowDimension(DataDimension dimension)
        {
            if(ShowRowDimensionHandler != null)
                ShowRowDimensionHandler(dimension);
        }

        public void HideRowDimension(DataDimension dimension)
        {
            if(HideRowDimensionHandler != null)
                HideRowDimensionHandler(dimension);
        }

        public void ShowColumnDimension(DataDimension dimension)
        {
            if(ShowColumnDimensionHandler != null)
                ShowColumnDimensionHandler(dimension);
        }

        public void HideColumnDimension(DataDimension dimension)
        {
            if(HideColumnDimensionHandler != null)
                HideColumnDimensionHandler(dimension);
        }
        
        #endregion

        /// <summary>
        /// Raised on a left click over a plain cell, with a copy of that cell's intersection data;
        /// not raised when no cell was hit.
        /// </summary>
        public delegate void IntersectionDataSelectedEventHandler(IntersectionData intersection);

        public event IntersectionDataSelectedEventHandler IntersectionDataSelected;
        
        /// <summary>
        /// Raised on a left click over an item inside a rich cell.
        /// </summary>
        public delegate void IntersectionItemSelectedEventHandler(RichCellItem item);

        public event IntersectionItemSelectedEventHandler IntersectionItemSelected;
        #endregion

        #region IProvider<Output>

        /// <summary>
        /// Hands out the current Data, which may be null.
        /// </summary>
        Output Providers.IProvider<Output>.GetProvidedStuff()
        {
            return Data;
        }

        #endregion
        #region IProvider<ITableTemplateProvider>
        ITableTemplateProvider Providers.IProvider<ITableTemplateProvider>.GetProvidedStuff()
        {
            return this;
        }
        #endregion

        #region ITableTemplateProvider
        /// <summary>
        /// Null unless Data is set and shows intersection data.
        /// </summary>
        DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.TableTemplate ITableTemplateProvider.Template
        {
            get 
            {
                if (Data != null && Data.ShowIntersectionData)
                {
                    return this.Data.IntersectionTemplate;
                }
                return null;
            }
        }

        /// <summary>
        /// Same rule as Template, returning the Output's summary template instead.
        /// </summary>
        DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.TableTemplate ITableTemplateProvider.SummaryTemplate
        {
            get
            {
                if (Data != null && Data.ShowIntersectionData)
                {
                    return this.Data.SummaryTemplate;
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Off-screen measuring control used by PreRender and ToggleCells. SetCellData measures one
        /// cell and writes its size into that CellInfo.
        /// </summary>
        private interface IMeasureCell
        {
            void SetCellData(CellInfo cellInfo);
            void Measure(Size availableSize);
            Size DesiredSize { get; }
        }
        /// <summary>
        /// Places the measuring control in the host canvas at top 10000 for the duration of a using
        /// block, after applying its template, and removes it on Dispose. Nothing is hosted when
        /// the measurer is not a Control.
        /// </summary>
        private class CellDeferHelper : IDisposable
        {
            Canvas host;
            Control control;
            public CellDeferHelper(Canvas host, IMeasureCell measureCell)
            {
                this.host = host;
                if (measureCell != null)
                    this.control = measureCell as Control;
                if (this.control != null)
                {
                    this.control.ApplyTemplate();
                    Canvas.SetTop(this.control, 10000);
                    this.host.Children.Add(this.control);
                }
            }

            public void Dispose()
            {
                if (this.control != null)
                {
                    this.host.Children.Remove(this.control);
                    this.control = null;
                    this.host = null;
                }
                GC.SuppressFinalize(this);
            }
        }
        private class HeaderUIElement : ContentControl
        {
            private TextBlock textBlock;
            Rectangle toggleRectange;
            Rectangle additionalRectange;
            Rectangle cellCollapser;
            public HeaderUIElement()
            {
                var canvasBorder = new Border() { BorderThickness = new Thickness(0.5), Margin = new Thickness(0.5) };
                var canvasPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(7, 0, 7, 0) };
                toggleRectange = new Rectangle() { Width = 18, Height = 18, Visibility = Visibility.Collapsed };
                textBlock = new TextBlock() { FontFamily = new FontFamily("Trebuchet MS"), FontSize = 12, FontWeight = FontWeights.Bold };
                additionalRectange = new Rectangle() { Width = 14, Height = 18 };
                cellCollapser = new Rectangle() { Width = 14, Height = 18 };
                canvasPanel.Children.Add(toggleRectange);
                canvasPanel.Children.Add(textBlock);
                canvasPanel.Children.Add(additionalRectange);
                canvasPanel.Children.Add(cellCollapser);
                canvasBorder.Child = canvasPanel;
                Content = canvasBorder;
            }

            /// <summary>
            /// A collapsed toggle takes no space, so measured widths include the 18-pixel slot only
            /// for collapsible headers.
            /// </summary>
            public void SetCollapsable(bool isCollapsable)
            {
                toggleRectange.Visibility = isCollapsable ? Visibility.Visible : Visibility.Collapsed;
            }

            public void SetCellCollapser(bool isCellCollapser)
            {
                cellCollapser.Visibility = isCellCollapser ? Visibility.Visible : Visibility.Collapsed;
            }

            public string Caption
            {
                get
                {
                    return textBlock.Text;
                }
                // Measures with unlimited space, so DesiredSize becomes the natural size of the
                // caption plus glyphs.
                set
                {
                    textBlock.Text = value;
                    Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                }
            }

            
        }

        /// <summary>
        /// Measuring control for plain cells: the cell caption in bold 12-point text plus a 7-pixel
        /// slot and side margins.
        /// </summary>
        private class CellView : ContentControl, IMeasureCell
        {
            private TextBlock textBlock;
            Rectangle additionalRectange;

            public CellView()
            {
                var canvasBorder = new Border() { BorderThickness = new Thickness(0.5), Margin = new Thickness(0.5) };
                var canvasPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(7, 0, 7, 0) };
                textBlock = new TextBlock() { FontFamily = new FontFamily("Trebuchet MS"), FontSize = 12, FontWeight = FontWeights.Bold };
                additionalRectange = new Rectangle() { Width = 7, Height = 7 };
                canvasPanel.Children.Add(textBlock);
                canvasPanel.Children.Add(additionalRectange);
                canvasBorder.Child = canvasPanel;
                Content = canvasBorder;
            }

            /// <summary>
            /// Measures the caption at unlimited size and writes the result into the CellInfo's
            /// width and height.
            /// </summary>
            public void SetCellData(CellInfo cellInfo)
            {
                if (textBlock == null)
                    return;
                textBlock.Text = cellInfo.Caption;
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                cellInfo.Width = this.DesiredSize.Width;
                cellInfo.Height = this.DesiredSize.Height;
            }

            void IMeasureCell.Measure(Size a)
            {
                Measure(a);
            }

            Size IMeasureCell.DesiredSize
            {
                get 
                {
                    return DesiredSize;
                }
            }
        }
        /// <summary>
        /// Measuring control for rich cells. The flex panel's item sizes start as NaN so that it
        /// can choose them, and each measure copies the chosen sizes back to the CellInfo.
        /// </summary>
        private class CellRichView:CellInfoRichView, IMeasureCell
        {
            private MatrixFlexPanel flexPanel;
            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();
                this.flexPanel = GetTemplateChild("PART_FlexPanel") as MatrixFlexPanel;
                if (flexPanel != null)
                {
                    flexPanel.ItemWidth = double.NaN;
                    flexPanel.ItemHeight = double.NaN;
                }
            }
            protected override Size MeasureOverride(Size availableSize)
            {
                var retVal = base.MeasureOverride(availableSize);

                if (this.CellInfo != null && flexPanel != null)
                {
                    this.CellInfo.ItemWidth = flexPanel.ItemWidth;
                    this.CellInfo.ItemHeight = flexPanel.ItemHeight;
                }

                return retVal;
            }

            /// <summary>
            /// Uses flexPanel without a null check, so the template must already be applied;
            /// CellDeferHelper does that before any call. The measured size becomes the cell's
            /// width and height.
            /// </summary>
            public void SetCellData(CellInfo cellInfo)
            {
                DataContext = cellInfo;
                base.SetData();
                flexPanel.ItemsPerRow = cellInfo.ItemsPerRow;
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                if (this.CellInfo != null && flexPanel != null)
                {
                    this.CellInfo.ItemWidth = flexPanel.ItemWidth;
                    this.CellInfo.ItemHeight = flexPanel.ItemHeight;
                }
                cellInfo.Width = this.DesiredSize.Width;
                cellInfo.Height = this.DesiredSize.Height;
            }

            void IMeasureCell.Measure(Size a)
            {
                Measure(a);
            }

            Size IMeasureCell.DesiredSize
            {
                get
                {
                    return DesiredSize;
                }
            }
        }
    }
}
