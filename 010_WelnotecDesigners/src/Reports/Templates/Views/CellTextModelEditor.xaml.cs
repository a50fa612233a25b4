/*
 * Edits a cell text template model through a templated control. When Model is set, OnModelChanged
 * copies the model's text and edit style into local properties, or resets them to defaults when
 * the model or its style is null. Those properties raise PropertyChanged, so the width, height and
 * max-chars text boxes bound in OnApplyTemplate follow them two-way through the text converters.
 * The vertical-alignment and text-wrapping pickers are not bound. They are filled with enum names
 * and synced by hand after each model change and each template application, and their selection
 * handlers write the choice back into the properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Utilities;
using TextWrapping = DecisionsFramework.Design.Report.TextWrapping;

namespace Welnotec.Designers.Reports.Templates.Views
{
    public partial class CellTextModelEditor : System.Windows.Controls.Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Template parts looked up by name in OnApplyTemplate; each stays null when the template
        /// has no such part, and every use checks for that.
        /// </summary>
        private TextBox textControl;
        private TextBox txtWidth;
        private TextBox txtHeight;
        private TextBox txtMaxChars;

        /// <summary>
        /// The pickers are kept across template applications so their SelectionChanged handlers can
        /// be unhooked before new parts are fetched.
        /// </summary>
        private SilverComboBox verticalAlignmentPicker;
        private SilverComboBox textWrappingPicker;

        /// <summary>
        /// Editor-side copies of the model's text and edit style; the public properties below
        /// expose them and raise PropertyChanged.
        /// </summary>
        private string text;
        private bool isHidden;
        private LabelAttributes textAttributes;
        private TemplateHorizontalAlignment cellhorizontalAlignment;
        private TemplateVerticalAlignment cellVerticalAlignment;
        private DesignerColor elementBackground;
        private double? itemWidth;
        private double? itemHeight;
        private int? textMaxChars;
        private TextWrapping textWrapping;

        /// <summary>
        /// Setting Model runs OnModelChanged, which is where the editor's values are loaded from a
        /// model.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof (CellTextTemplateModel), typeof (CellTextModelEditor),
                                        new PropertyMetadata(null, OnModelChanged));


        #region Init

        public CellTextModelEditor()
        {
            InitializeComponent();
            // Focus waits for Loaded because the text box template part does not exist yet while
            // the constructor runs.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooked at once so the text box is focused only on the first load, not each time
            // the control re-enters the visual tree.
            Loaded -= OnLoaded;
            if (textControl != null) textControl.Focus();
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as CellTextModelEditor;
            if (editor != null)
            {
                var model = e.NewValue as CellTextTemplateModel;
                // A null model clears Text and then falls into the else branch, because its style
                // is also null, so all style values are reset too.
                editor.Text = model != null ? model.Text : null;
                var style = model != null ? model.GetEditStyle() : null;
                if (style != null)
                {
                    // Each setter raises PropertyChanged so bound text boxes refresh; the nullable
                    // and enum setters raise it only when the value actually differs.
                    editor.TextAttributes = style.TextAttributes;
                    editor.CellHorizontalAlignment = style.HorizontalAlignment;
                    editor.CellVerticalAlignment = style.VerticalAlignment;
                    editor.ElementBackground = style.Background;
                    editor.ItemWidth = style.Width;
                    editor.ItemHeight = style.Height;
                    editor.TextMaxChars = style.TextMaxChars;
                    editor.TextWrapping = style.TextWrapping;
                }
                else
                {
                    // Defaults used when there is no model or the model returns no edit style:
                    // empty attributes, left/top alignment, no background, auto (null) sizes and
                    // no wrapping.
                    editor.TextAttributes = new LabelAttributes();
                    editor.CellHorizontalAlignment = TemplateHorizontalAlignment.Left;
                    // This writes the field directly, so no CellVerticalAlignment change is raised;
                    // the pickers are refreshed below.
                    editor.cellVerticalAlignment = TemplateVerticalAlignment.Top;
                    editor.ItemWidth = null;
                    editor.ItemHeight = null;
                    editor.TextMaxChars = null;
                    editor.ElementBackground = null;
                    editor.TextWrapping = TextWrapping.NoWrap;
                }
                // The pickers are not bound, so they must be re-synced here; each call does
                // nothing until OnApplyTemplate has found the picker, and also does nothing when
                // Model is null.
                editor.UpdateVerticalAlignmentPicker();
                editor.UpdateTextWrappingPicker();
            }
        }

        #endregion

        #region Properties

        public CellTextTemplateModel Model
        {
            get { return (CellTextTemplateModel) GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value; 
                OnPropertyChanged("Text");
            }
        }

        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                isHidden = value; 
                OnPropertyChanged("IsHidden");
            }
        }

        public LabelAttributes TextAttributes
        {
            get { return textAttributes; }
            set
            {
                // Null is replaced by a fresh LabelAttributes, so the getter never returns null
                // once the property has been set.
                textAttributes = value ?? new LabelAttributes();
                OnPropertyChanged("TextAttributes");
            }
        }

        public TemplateHorizontalAlignment CellHorizontalAlignment
        {
            get { return cellhorizontalAlignment; }
            set
            {
                // The event is raised as "CellHorizontalAlignment", so a binding to
                // CellHorizontalAlignment by that name refreshes on this change.
                cellhorizontalAlignment = value; 
                OnPropertyChanged("CellHorizontalAlignment");
            }
        }

        public TemplateVerticalAlignment CellVerticalAlignment
        {
            get { return cellVerticalAlignment; }
            set
            {
                // Equality guard, so writing back the value already held raises no
                // PropertyChanged.
                if (cellVerticalAlignment != value)
                {
                    cellVerticalAlignment = value; 
                    OnPropertyChanged("CellVerticalAlignment");
                }
            }
        }

        public DesignerColor ElementBackground
        {
            get { return elementBackground; }
            set
            {
                elementBackground = value; 
                OnPropertyChanged("ElementBackground"); 
            }
        }

        public double? ItemWidth
        {
            get { return itemWidth; }
            set
            {
                // double? comparison treats null and a number as different, so a change between
                // 'Auto' and a size is raised, while null-to-null or same-number writes are
                // ignored.
                if (itemWidth != value)
                {
                    itemWidth = value; 
                    OnPropertyChanged("ItemWidth");
                }
            }
        }

        public double? ItemHeight
        {
            get { return itemHeight; }
            set
            {
                if (itemHeight != value)
                {
                    itemHeight = value; 
                    OnPropertyChanged("ItemHeight");
                }
            }
        }

        public int? TextMaxChars
        {
            get { return textMaxChars; }
            set
            {
                if (textMaxChars != value)
                {
                    textMaxChars = value;
                    OnPropertyChanged("TextMaxChars");
                }
            }
        }

        public TextWrapping TextWrapping
        {
            get { return textWrapping; }
            set
            {
                if (textWrapping != value)
                {
                    textWrapping = value;
                    OnPropertyChanged("TextWrapping");
                }
            }
        }

        #endregion



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are fetched here rather than in the constructor because the template is
            // applied only after construction.
            textControl = GetTemplateChild("textControl") as TextBox;

            txtWidth = GetTemplateChild("txtWidth") as TextBox;
            if (txtWidth != null)
            {
                // ItemWidth is a plain CLR property, so the binding uses this control as Source
                // and relies on PropertyChanged for updates; DoubleToTextConverter shows null as
                // 'Auto' and parses typed text back, e.g. '120px' becomes 120.
                txtWidth.SetBinding(TextBox.TextProperty, new Binding()
                {
                    Path = new PropertyPath("ItemWidth"),
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = new DoubleToTextConverter(),
                }); 
            }

            txtHeight = GetTemplateChild("txtHeight") as TextBox;
            if (txtHeight != null)
            {
                txtHeight.SetBinding(TextBox.TextProperty, new Binding()
                {
                    Path = new PropertyPath("ItemHeight"),
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = new DoubleToTextConverter(),
                });
            }

            txtMaxChars = GetTemplateChild("txtMaxChars") as TextBox;
            if (txtMaxChars != null)
            {
                // IntToTextConverter plays the same role for the character limit, e.g. '40'
                // becomes 40 and 'Auto' becomes null.
                txtMaxChars.SetBinding(TextBox.TextProperty, new Binding()
                {
                    Path = new PropertyPath("TextMaxChars"),
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = new IntToTextConverter(),
                });
            }

            // Unhooking the previous picker first keeps a re-applied template from leaving a
            // handler attached to the old part.
            if (verticalAlignmentPicker != null)
            {
                verticalAlignmentPicker.SelectionChanged -= OnVerticalAlignmentPickerSelectionChanged;
            }
            verticalAlignmentPicker = GetTemplateChild("VerticalAlignmentPicker") as SilverComboBox;
            if (verticalAlignmentPicker != null)
            {
                verticalAlignmentPicker.SelectionChanged += OnVerticalAlignmentPickerSelectionChanged;
                // Syncs the picker in case OnModelChanged ran before the template existed and
                // skipped it.
                UpdateVerticalAlignmentPicker();
            }

            if (textWrappingPicker != null)
            {
                textWrappingPicker.SelectionChanged -= OnTextWrappingPickerSelectionChanged;
            }
            textWrappingPicker = GetTemplateChild("TextWrappingPicker") as SilverComboBox;
            if (textWrappingPicker != null)
            {
                textWrappingPicker.SelectionChanged += OnTextWrappingPickerSelectionChanged;
                UpdateTextWrappingPicker();
            }
        }


        private void UpdateVerticalAlignmentPicker()
        {
            if (verticalAlignmentPicker == null) return;
            if (Model == null) return;

            // The picker holds enum names as strings, so the current value is turned into its name
            // to select it; for example Top selects the item 'Top'.
            var selectedName = System.Enum.GetName(typeof(TemplateVerticalAlignment), CellVerticalAlignment);
            verticalAlignmentPicker.ItemsSource = EnumUtility.GetNames(typeof(TemplateVerticalAlignment));
            verticalAlignmentPicker.SelectedItem = selectedName;
        }

        private void OnVerticalAlignmentPickerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If setting SelectedItem in UpdateVerticalAlignmentPicker raises this event, the
            // value written back equals the current one, so the setter's guard raises nothing.
            var name = verticalAlignmentPicker.SelectedItem as string;
            CellVerticalAlignment = EnumUtility.GetValue<TemplateVerticalAlignment>(name);
        }


        private void UpdateTextWrappingPicker()
        {
            if (textWrappingPicker == null) return;
            if (Model == null) return;

            // Same name-based sync as the vertical picker, over the report TextWrapping enum
            // aliased at the top of the file rather than the WPF one.
            var selectedName = System.Enum.GetName(typeof(TextWrapping), TextWrapping);
            textWrappingPicker.ItemsSource = EnumUtility.GetNames(typeof(TextWrapping));
            textWrappingPicker.SelectedItem = selectedName;
        }

        private void OnTextWrappingPickerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var name = textWrappingPicker.SelectedItem as string;
            // Maps the selected name back to the enum; the setter raises PropertyChanged only on a
            // real change.
            TextWrapping = EnumUtility.GetValue<TextWrapping>(name);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Raised with literal property names, which must match the binding paths set in
            // OnApplyTemplate for the text boxes to refresh.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }



    /// <summary>
    /// Converts the nullable width and height between double? and text for the bindings in
    /// OnApplyTemplate.
    /// </summary>
    internal class DoubleToTextConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null is shown as 'Auto'; numbers are written with the invariant culture so the
            // decimal separator is always a dot, matching the invariant parse in ConvertBack. Any
            // target type other than string gets an empty string.
            if (targetType == typeof(string))
                return value != null ? System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : "Auto";
            else
                return string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Stays null for non-string input, a target other than double?, or text without a
            // usable number.
            double? result = null;
            if (value is string && targetType == typeof(double?))
            {
                // Takes the first run of digits with an optional fractional part that is not
                // followed by 'x', a digit or a dot; for example '12.5px' yields 12.5, while text
                // with no digits such as 'Auto' leaves the result null, which clears the size.
                System.Text.RegularExpressions.Regex pattern = new System.Text.RegularExpressions.Regex(@"(?<!(\^|\d|\.))?(\d+(\.\d+)?)(?!(x|\d|\.))");
                System.Text.RegularExpressions.Match m = pattern.Match((string) value);
                if (m.Success) result = System.Convert.ToDouble(m.Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            return result;
        }
    }
}
