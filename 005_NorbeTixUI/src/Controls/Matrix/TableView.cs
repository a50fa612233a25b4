/*
 * Renders one data item, a set of named DataPair values, as a grid described by a TableTemplate
 * from an ITableTemplateProvider. Applying the template and changing ItemsSource or
 * UseSummaryTableTemplate all call Render. Render does nothing until the PART_TableHost panel
 * exists; then it clears the panel and adds a styled Border around the view built by
 * BuildItemView. BuildItemView puts one vertical stack per template column inside a horizontal
 * stack and fills TableCellView cells with text elements and images. Field values come from the
 * cached item array, looked up by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Providers;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls.Imaging;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Matrix
{
	[TemplatePart(Name = TableHostElementName, Type = typeof (Panel))]
	public class TableView : Control
	{
        /// <summary>
        /// Render needs a Panel with this name in the control template; without one, nothing is
        /// ever shown.
        /// </summary>
        private const string TableHostElementName = "PART_TableHost";

        public static readonly DependencyProperty TextElementStyleProperty = DependencyProperty.Register("TextElementStyle", typeof(Style), typeof(TableView), null);
        public static readonly DependencyProperty TableCellViewStyleProperty = DependencyProperty.Register("TableCellViewStyle", typeof(Style), typeof(TableView), null);
        public static readonly DependencyProperty UseSummaryTableTemplateProperty = DependencyProperty.Register("UseSummaryTableTemplate", typeof(bool), typeof(TableView),
            new PropertyMetadata(false, OnUseSummaryTableTemplateChanged));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<DataPair>), typeof(TableView),
            new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Snapshot of ItemsSource as an array. It starts empty, so field lookups work before any
        /// data arrives.
        /// </summary>
        private DataPair[] itemsSource;
        private Panel tableHost;

		public TableView()
		{
            this.itemsSource = new DataPair[0];
		}

        public Style TextElementStyle
        {
            get { return (Style)GetValue(TextElementStyleProperty); }
            set { SetValue(TextElementStyleProperty, value); }
        }
        public Style TableCellViewStyle
        {
            get { return (Style)GetValue(TableCellViewStyleProperty); }
            set { SetValue(TableCellViewStyleProperty, value); }
        }
        /// <summary>
        /// Re-renders because the choice between SummaryTemplate and Template is made inside
        /// Render.
        /// </summary>
        private static void OnUseSummaryTableTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableView tableView = d as TableView;
            if (tableView != null)
            {
                    tableView.Render();
            }
        }
        public bool UseSummaryTableTemplate
        {
            get { return (bool)GetValue(UseSummaryTableTemplateProperty); }
            set { SetValue(UseSummaryTableTemplateProperty, value); }
        }
        /// <summary>
        /// The cache is updated before Render, so the redraw reads the new values.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableView tableView = d as TableView;
            if (tableView != null)
            {
                tableView.UpdateItemsSource(e.NewValue as IEnumerable<DataPair>);
                tableView.Render();
            }
        }
        public IEnumerable<DataPair> ItemsSource
        {
            get { return (IEnumerable<DataPair>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// The host panel exists only after the template applies, so data set earlier is first
        /// drawn here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.tableHost = this.GetTemplateChild(TableHostElementName) as Panel;

            Render();
        }

        /// <summary>
        /// A null value leaves the previous array in place, so the last item keeps rendering.
        /// ToArray enumerates the source once, and later lookups reuse the copy.
        /// </summary>
        private void UpdateItemsSource(IEnumerable<DataPair> items)
        {
            if (items != null)
            {
                this.itemsSource = items.ToArray();
            }
        }

        private void Render()
        {
            if (this.tableHost == null)
                return;

            // Clearing first keeps repeated renders from stacking one Border on top of another.
            this.tableHost.Children.Clear();

            TableTemplate template = GetTableTemplate();
            if (template != null)
            {
                FrameworkElement element = this.BuildItemView(this.itemsSource, template);
                if (element != null)
                {
                    Border border = new Border();

                    // The template's own style, or the shared default when it has none, supplies
                    // the outer background, border and margin.
                    TableTemplateStyle style = (template.Style ?? CellTemplateStyleUtils.GetDefaultTemplateStyle()) as TableTemplateStyle;
                    border.Background = style.HasBackground ? DesignerColorUtilities.ConvertToBrush(style.Background) : null;
                    border.BorderBrush = style.HasBorder ? DesignerColorUtilities.ConvertToBrush(style.Border) : null;
                    // A thickness of 1 is set only when a border brush exists.
                    if (border.BorderBrush != null)
                        border.BorderThickness = new Thickness(1);

                    element.Margin = new Thickness(style.MarginLeft, style.MarginTop, style.MarginRight, style.MarginBottom);

                    border.Child = element;
                    this.tableHost.Children.Add(border);
                }
            }
           
        }
        /// <summary>
        /// Grid size comes from the highest row and column indexes plus one. For example, cells at
        /// (0,0), (0,2) and (1,1) give 2 rows and 3 columns, and column 1 holds no cell in row 0.
        /// Each column stacks its cells top-down in row order, so row heights are not shared across
        /// columns.
        /// </summary>
        private FrameworkElement BuildItemView(DataPair[] item, TableTemplate tableTemplate)
        {
            if (tableTemplate == null)
                return null;

            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            Thickness padding = new Thickness(tableTemplate.PaddingLeft, tableTemplate.PaddingTop, tableTemplate.PaddingRight, tableTemplate.PaddingBottom);

            // Null Cells is treated as empty, which yields zero rows and columns and an empty
            // horizontal panel.
            CellTemplate[] cells = tableTemplate.Cells ?? new CellTemplate[0];
            int rows = cells.Length > 0 ? cells.Max(c => c.Row) + 1 : 0;
            int columns = cells.Length > 0 ? cells.Max(c => c.Column) + 1 : 0;

            for (int i = 0; i < columns; i++)
            {
                panel.Children.Add(new StackPanel() { Orientation = Orientation.Vertical });
            }
            for (int row = 0; row < rows; row++)
            {
                // Padding is reset for each row. Rows after the first get PaddingTop and rows
                // before the last get PaddingBottom. With 3 rows, PaddingTop 4 and PaddingBottom
                // 2, the rows get top/bottom 0/2, 4/2 and 4/0, so the outer edges stay flush.
                padding = new Thickness(0);
                if (row > 0)
                    padding.Top = tableTemplate.PaddingTop;
                if (row < rows - 1)
                    padding.Bottom = tableTemplate.PaddingBottom;

                for (int column = 0; column < columns; column++)
                {
                    // Columns after the first get PaddingLeft. The value then stays set for the
                    // rest of the row, since padding is reset only per row.
                    if (column > 0)
                        padding.Left = tableTemplate.PaddingLeft;
                    if (column < columns - 1)
                        padding.Right = tableTemplate.PaddingRight;

                    // Several cells may share one position; each becomes its own TableCellView
                    // stacked in that column.
                    foreach (var cell in cells.Where(c => c.Row == row && c.Column == column))
                    {
                        // Cells without items produce no view at all.
                        if (ArrayUtilities.IsEmpty(cell.Items))
                            continue;

                        TableCellView cellView = new TableCellView() {Style=this.TableCellViewStyle};

                        CellTemplateStyle style = cell.Style ?? CellTemplateStyleUtils.GetDefaultTemplateStyle();

                        // Position padding and the style margin are added. For example, padding
                        // top 4 plus MarginTop 3 gives a top margin of 7.
                        cellView.Margin = new Thickness(
                            padding.Left + style.MarginLeft,
                            padding.Top + style.MarginTop,
                            padding.Right + style.MarginRight,
                            padding.Bottom + style.MarginBottom);
                        cellView.Background = style.HasBackground ? DesignerColorUtilities.ConvertToBrush(style.Background) : null;
                        cellView.BorderBrush = style.HasBorder ? DesignerColorUtilities.ConvertToBrush(style.Border) : null;
                        if (cellView.BorderBrush != null)
                            cellView.BorderThickness = new Thickness(1);
                        cellView.HorizontalContentAlignment = TemplateAlignmentConverter.ToHorizontalAlignment(style.HorizontalAlignment);

                        // Without text attributes, the cell keeps the font and foreground from its
                        // style or inheritance.
                        if (style.TextAttributes != null)
                        {
                            cellView.Foreground = DesignerColorUtilities.ConvertToBrush(style.TextAttributes.LabelColor);
                            cellView.FontFamily = new FontFamily(style.TextAttributes.FontFamily);
                            cellView.FontSize = style.TextAttributes.FontSize;
                            cellView.FontWeight = style.TextAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                            cellView.FontStyle = style.TextAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                        }

                        // Hidden items are skipped. Any visible item that is not an image template
                        // becomes a text element.
                        foreach (CellDataTemplate templateItem in cell.Items.Where(i => !i.IsHidden))
                        {
                            if (templateItem is CellImageTemplate == false)
                            {
                                TableCellTextElement element = new TableCellTextElement() {Style=this.TextElementStyle};
                                CellTemplateStyle textStyle = templateItem.Style;
                                if (textStyle == null)
                                {
                                    textStyle = CellTemplateStyleUtils.GetDefaultTemplateStyle();
                                }
                                element.Background = textStyle.HasBackground ? DesignerColorUtilities.ConvertToBrush(textStyle.Background) : null;
                                element.BorderBrush = textStyle.HasBorder ? DesignerColorUtilities.ConvertToBrush(textStyle.Border) : null;
                                if (element.BorderBrush != null)
                                    element.BorderThickness = new Thickness(1);
                                element.HorizontalContentAlignment = TemplateAlignmentConverter.ToHorizontalAlignment(textStyle.HorizontalAlignment);

                                if (textStyle.TextAttributes != null)
                                {
                                    element.Foreground = DesignerColorUtilities.ConvertToBrush(textStyle.TextAttributes.LabelColor);
                                    element.FontFamily = new FontFamily(textStyle.TextAttributes.FontFamily);
                                    element.FontSize = textStyle.TextAttributes.FontSize;
                                    element.FontWeight = textStyle.TextAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                                    element.FontStyle = textStyle.TextAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                                    // Unlike the cell, the text element also carries underline,
                                    // set explicitly to Underline or null.
                                    element.TextDecorations = textStyle.TextAttributes.IsUnderlined ? TextDecorations.Underline : null;
                                }
                                // Text templates show their literal text and field templates show
                                // a looked-up value. Other non-image item types add an element
                                // whose Text stays null.
                                if (templateItem is CellTextTemplate)
                                {
                                    CellTextTemplate textTemplate = (CellTextTemplate)templateItem;
                                    element.Text = textTemplate.Text;
                                }
                                else if (templateItem is CellFieldTemplate)
                                {
                                    CellFieldTemplate textTemplate = (CellFieldTemplate)templateItem;
                                    // A null item array is replaced with an empty one, so every
                                    // field lookup yields null.
                                    object val = GetValue(item ?? new DataPair[0], textTemplate.FieldName);

                                    // A missing or null value shows NullString; anything else goes
                                    // through the format. An empty result, including an empty
                                    // NullString, is replaced with a single space.
                                    element.Text = val == null ? textTemplate.NullString : GetFormatedText(textTemplate.StringFormat, val);
                                    if (string.IsNullOrEmpty(element.Text))
                                        element.Text = " ";
                                }

                                cellView.AddChildren(element);
                            }
                            else
                            {
                                CellImageTemplate image = (CellImageTemplate)templateItem;
                                object val = GetValue(item ?? new DataPair[0], image.FieldName);
                                // Only string values starting with the marker produce an image;
                                // other values add nothing to the cell.
                                if (val is string && val != null && ((string)val).StartsWith("__IMAGEDATA:"))
                                {
                                    string data = ((string)val).Substring("__IMAGEDATA:".Length);
                                    // The payload is split on "|:|" into URL, width and height.
                                    // For example, "a/b.png|:|120|:|80" gives URL a/b.png, width
                                    // 120 and height 80.
                                    string[] parts = data.Split(new string[] { "|:|" }, StringSplitOptions.None);

                                    SilverImage img = new SilverImage();
                                    img.ImageStretch = Stretch.UniformToFill;
                                    double x;
                                    // Width uses a positive parsed second part, else a positive
                                    // DefaultWidth, else 75; height follows the same rule with the
                                    // third part.
                                    if (parts.Length >= 2 && double.TryParse(parts[1].Trim(), out x) && x > 0)
                                        img.Width = x;
                                    else if (image.DefaultWidth > 0)
                                        img.Width = image.DefaultWidth;
                                    else
                                        img.Width = 75;
                                    if (parts.Length >= 3 && double.TryParse(parts[2].Trim(), out x) && x > 0)
                                        img.Height = x;
                                    else if (image.DefaultHeight > 0)
                                        img.Height = image.DefaultHeight;
                                    else
                                        img.Height = 75;
                                    // A URL is read only when there are at least two parts. A
                                    // payload without a separator still adds a sized image but
                                    // loads nothing into it.
                                    string url = (parts.Length >= 2 ? parts[0] : String.Empty).Trim();
                                    if (!string.IsNullOrWhiteSpace(url))
                                        img.LoadImage(new UrlImageSource(url));
                                    cellView.AddChildren(img);
                                }
                            }
                        }
                        // A cell whose items all produced nothing, such as hidden items or
                        // unmarked image values, is left out of its column.
                        if (cellView.ItemsCount > 0)
                            ((StackPanel)panel.Children[column]).Children.Add(cellView);
                    }
                }
            }

            return panel;
        }

        /// <summary>
        /// With no provider, or a provider lacking the chosen template, this returns null and
        /// Render leaves the host empty.
        /// </summary>
        private TableTemplate GetTableTemplate()
        {
            TableTemplate tableTemplate = null;
            ITableTemplateProvider provider = this.GetProvidedStuff<ITableTemplateProvider>();
            if (provider != null)
            {
                tableTemplate = this.UseSummaryTableTemplate ? provider.SummaryTemplate : provider.Template;
            }
            return tableTemplate;
        }
        /// <summary>
        /// Takes the first pair whose Name equals propertyName exactly. A missing name returns
        /// null, the same as a null value.
        /// </summary>
        private object GetValue(IEnumerable<DataPair> data, string propertyName)
        {
            DataPair item = data.FirstOrDefault(pair => pair.Name.Equals(propertyName));
            return item != null ? item.OutputValue : null;
        }
        /// <summary>
        /// An empty format falls back to "{0}". A format such as "{0:N2}" turns 3.5 into 3.50 under
        /// a culture using "." as the decimal separator.
        /// </summary>
        private static string GetFormatedText(string format, object value)
        {
            if (string.IsNullOrEmpty(format))
                format = "{0}";
            return string.Format(format, value);
        }
	}

}
