/*
 * A text-based data grid column for reports that builds each cell's view element from the column's
 * flags. Link columns get a PlatformActionControl fed through a copy of the column binding plus a
 * PlatformActionConverter. Image-typed columns turn an __IMAGEDATA: string into a sized
 * SilverImage, and other columns get a RichTextBlock or a TextBlock. SetTextAlignment and
 * SetTextWrapping store both the report setting and the platform value that element generation
 * reads, so they affect only cells generated after the call. Owner must be set before cells are
 * built or edited, and only editable columns that are neither links nor rich text produce an
 * editing element.
 */
using System.Windows.Controls;
using NorbeTix.UI.Controls.RichText;
using System.Windows;
using NorbeTix.UI.Controls.DataGrid;
using System.Windows.Controls.Primitives;
using System.Linq;
using System;
using NorbeTix.UI.Controls.Imaging;
using DecisionsFramework.Design.Report;
using NorbeTix.UI.Themes;
using System.Windows.Data;

namespace Welnotec.Controls.ReportDesigner
{
    public class ReportColumn : DataGridTextColumn, ISilverDataGridColumn, ISilverDataGridEditableColumn
    {
        /// <summary>
        /// Also set on each generated cell, tagging that cell with the column's binding path so the
        /// field name can be read from the cell itself.
        /// </summary>
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.RegisterAttached("FieldName", typeof(string), typeof(ReportColumn), new PropertyMetadata(null));

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        /// <summary>
        /// Holds HorizontalAlignment.Left, the enum's zero value, until SetTextAlignment maps a
        /// report alignment onto it.
        /// </summary>
        private HorizontalAlignment textAlignment;
        private System.Windows.TextWrapping textWrapping;

        /// <summary>
        /// PlatformActionHelper treats any string containing this sequence as an OpenUrl action.
        /// </summary>
        public const string URL_TEXT_SEPARATOR = "|^|";

        public string Id { get; set; }
        public bool IsLink { get; set; }
        public bool IsRichText { get; set; }
        public bool CanUserGroup { get; set; }
        public bool CanUserFilter { get; set; }
        public bool CanUserEdit { get; set; }
        public bool IsInDesignTool { get; set; }
        public string FilterText { get; set; }

        internal DataGrid Owner { get; set; }

        /// <summary>
        /// A link column is never editable, whatever IsReadOnly says; the setter changes only
        /// IsReadOnly, so setting true on a link column still reads back false.
        /// </summary>
        internal bool CanEdit
        {
            get { return !IsReadOnly && !IsLink; }
            set { IsReadOnly = !value; }
        }

        bool ISilverDataGridEditableColumn.AllowEdit
        {
            get { return CanEdit; }
            set { CanEdit = value; }
        }

        bool ISilverDataGridColumn.CanUserSort
        {
            get { return base.CanUserSort; }
        }
        
        public Boolean IsHidden { get ; set ; }
        public Boolean IsVisible { get; set; }
        public DecisionsFramework.Design.Report.TextWrapping Wrapping { get; set; }
        public string FullTypeName { get; set; }
        public DecisionsFramework.Utilities.Data.DateTimeFormat DateTimeFormat { get; set; }
        public DecisionsFramework.Utilities.Data.NumberFormat NumberFormat { get; set; }
        public string StringFormat { get; set; }
        public DecisionsFramework.Design.Report.TextAlignment TextAlignment { get; set; }

        #region View Mode

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement element = BuildViewElement(dataItem);
            cell.SetValue(FieldNameProperty, this.Binding != null ? this.Binding.Path.Path : null);
            // Alignment is applied to the cell rather than to the element, and
            // GenerateEditingElement applies it again so editing keeps the same alignment.
            cell.HorizontalContentAlignment = textAlignment;
            return element;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Returning null gives these columns no editing element.
            if (!CanEdit || IsLink || IsRichText)
                return null;

            FrameworkElement element = base.GenerateEditingElement(cell, dataItem);
            if (element is TextBox)
            {
                ThemeManager.SetStyleKey(element, "InlineEditTextBox");
            }
            cell.HorizontalContentAlignment = textAlignment;
            return element;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            object retVal = base.PrepareCellForEdit(editingElement, editingEventArgs);
            TextBox tb = editingElement as TextBox;
            // When Owner.Tag is set, it supplies the text to start the edit with: it replaces the
            // cell text, the caret goes to index 1, and that text is returned in place of the base
            // result. Example: Tag "k" gives a box holding "k" with the caret after it.
            if (tb != null && Owner.Tag != null)
            {
                tb.Text = Owner.Tag as String;
                tb.SelectionStart = 1;
                retVal = tb.Text;
            }

            // Tag is cleared on every call, so a seed text is used for one edit only; Owner must
            // be non-null here.
            Owner.Tag = null;
            return retVal;
        }

        public void SetTextAlignment(DecisionsFramework.Design.Report.TextAlignment alignment)
        {
            TextAlignment = alignment;
            // Report alignments other than Right, Left and Center leave the previous
            // HorizontalAlignment unchanged.
            switch (alignment)
            {
                case DecisionsFramework.Design.Report.TextAlignment.Right:
                    textAlignment = HorizontalAlignment.Right;
                    break;

                case DecisionsFramework.Design.Report.TextAlignment.Left:
                    textAlignment = HorizontalAlignment.Left;
                    break;

                case DecisionsFramework.Design.Report.TextAlignment.Center:
                    textAlignment = HorizontalAlignment.Center;
                    break;
            }


        }

        public void SetTextWrapping(DecisionsFramework.Design.Report.TextWrapping wrapping)
        {
            this.Wrapping = wrapping;
            // Every wrapping setting other than NoWrap maps to Wrap.
            if (wrapping == DecisionsFramework.Design.Report.TextWrapping.NoWrap)
                this.textWrapping = System.Windows.TextWrapping.NoWrap;
            else
                this.textWrapping = System.Windows.TextWrapping.Wrap;
        }

        private FrameworkElement BuildViewElement(object dataItem)
        {
            FrameworkElement element = null;

            if (IsLink)
            {
                PlatformActionControl actionControl = new PlatformActionControl();
                // The binding is skipped only when running inside a design tool with no column
                // binding.
                if (this.Binding != null || !System.ComponentModel.DesignerProperties.IsInDesignTool)
                {

                    Binding platformActionBinding = System.Windows.Data.Binding.Copy(this.Binding);
                    // The converter turns the bound string into an IPlatformAction, or into null
                    // when the string is unrecognised, which leaves the button empty and disabled.
                    platformActionBinding.Converter = new PlatformActionConverter();
                    actionControl.SetBinding(PlatformActionControl.PlatformActionProperty, platformActionBinding);
                    actionControl.IsInDesignTool = this.IsInDesignTool;
                }
                element = actionControl;
            }
            else
            {
                // Image columns are recognised by FullTypeName; a value without the __IMAGEDATA:
                // prefix leaves element null and falls through to the text path below.
                if (this.FullTypeName == typeof(ReportImageData).FullName)
                {
                    var path = this.GetPathFromBinding();
                    if (!String.IsNullOrWhiteSpace(path))
                    {
                        var value = dataItem.GetValue(path);
                        if (value is string && value != null && ((string)value).StartsWith("__IMAGEDATA:"))
                        {
                            var jsonstr = ((string)value).Substring("__IMAGEDATA:".Length);

                            // After the prefix come the URL, width and height, separated by |:|.
                            // Example: a|:|120|:|0 gives URL a, width 120 and height 75, because
                            // only positive sizes are kept and anything else becomes 75.
                            var toks = jsonstr.Split(new[] { "|:|" }, StringSplitOptions.None);

                            var image  = new SilverImage();
                            image.ImageStretch = System.Windows.Media.Stretch.UniformToFill; 

                            double result;
                            if (toks.Length >= 2 && Double.TryParse(toks[1].Trim(), out result) && result > 0)
                                image.Width = result;
                            else
                                image.Width = 75;

                            if (toks.Length >= 3 && Double.TryParse(toks[2].Trim(), out result) && result > 0)
                                image.Height = result;
                            else
                                image.Height = 75;

                            // The URL is used only when a size token follows it; a lone token
                            // gives a 75 by 75 image with nothing loaded.
                            string url = (toks.Length >= 2 ? toks[0] : String.Empty).Trim();
                            if (!String.IsNullOrWhiteSpace(url))
                                image.LoadImage(new UrlImageSource(url));

                            element = image;

                        }
                    }
                }


                if (element == null)
                {
                    if (IsRichText)
                    {
                        RichTextBlock tb = new RichTextBlock();
                        tb.IsHitTestVisible = false;
                        tb.TextWrapping = this.textWrapping;
                        element = tb;
                        ThemeManager.SetStyleKey(element, "RichViewData");
                        if (this.Binding != null || !System.ComponentModel.DesignerProperties.IsInDesignTool)
                        {
                            element.SetBinding(RichTextBlock.XmlProperty, this.Binding);
                        }
                    }
                    else
                    {
                        element = new TextBlock { TextWrapping = this.textWrapping };
                        if (this.Binding != null || !System.ComponentModel.DesignerProperties.IsInDesignTool)
                        {
                            element.SetBinding(TextBlock.TextProperty, this.Binding);
                        }
                    }

                    // Wrapping cells can change height, so in VisibleWhenSelected detail mode each
                    // size change triggers a row height recalculation; this reads Owner.
                    if (this.textWrapping == System.Windows.TextWrapping.Wrap)
                    {
                        if (Owner.RowDetailsVisibilityMode == DataGridRowDetailsVisibilityMode.VisibleWhenSelected)
                            element.SizeChanged += OnViewElementSizeChanged;
                    }
                }
            }
            if (element != null)
                element.Margin = new Thickness(4);
            return element;
        }

        /// <summary>
        /// Resizes the enclosing row to the tallest desired height among its cells, with
        /// RowMinHeight as the lower bound; NaN counts as 0.
        /// </summary>
        private void OnViewElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null) return;

            var row = element.GetVisualAncestors().FirstOrDefault(ancestor => ancestor is DataGridRow) as DataGridRow;
            if (row == null) return;
            var maxHeight = double.IsNaN(RowMinHeight) ? 0 : RowMinHeight;
            var cells = row.GetVisualDescendants().OfType<DataGridCell>();
            foreach (var c in cells)
            {
                maxHeight = Math.Max(c.DesiredSize.Height, maxHeight);
            }

            // Setting 0 and running layout before applying the maximum forces a new layout pass,
            // even when the maximum equals the current Height.
            row.Height = 0;
            row.UpdateLayout();
            row.Height = maxHeight;
            row.UpdateLayout();
        }

        /// <summary>
        /// Maps the stored alignment to a text alignment: Stretch becomes Justify, Right and Center
        /// stay as they are, and anything else becomes Left.
        /// </summary>
        private System.Windows.TextAlignment GetTextAlignment()
        {
            if (textAlignment == HorizontalAlignment.Stretch)
                return System.Windows.TextAlignment.Justify;
            if (textAlignment == HorizontalAlignment.Right)
                return System.Windows.TextAlignment.Right;
            return textAlignment == HorizontalAlignment.Center ? System.Windows.TextAlignment.Center : System.Windows.TextAlignment.Left;
        }

        #endregion

        #region Designer specific

        /// <summary>
        /// Lower bound for the row height computed in OnViewElementSizeChanged; NaN is treated as
        /// no minimum.
        /// </summary>
        internal double RowMinHeight { get; set; }
        #endregion

    }
}
