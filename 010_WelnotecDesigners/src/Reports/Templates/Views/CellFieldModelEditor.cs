/*
 * Edits the settings of one field cell in a report template: the bound data field, text style,
 * horizontal and vertical alignment, wrapping, background, and the width, minimum width, height
 * and character limits. When a new Model is set, OnModelChanged copies values from the model's
 * edit style into the control's own notifying properties, or resets them, and then refreshes each
 * template part that already exists. OnApplyTemplate finds the template parts, binds the plain
 * text boxes two-way to those properties, and hooks the pickers and the width box so user edits
 * are written back into the same properties. The shown methods never assign back into the Model,
 * so edited values live only in the control's properties and reach other code through the getters
 * or PropertyChanged. Template parts can be missing or not yet created, so every refresh step
 * first checks its part for null.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Controls.RichText.Internal;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Utilities;
using Welnotec.Controls;
using Welnotec.Editors.Controls;
using Report = DecisionsFramework.Design.Report;

namespace Welnotec.Designers.Reports.Templates.Views
{
    public partial class CellFieldModelEditor : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Every assignment, including one from a binding, runs OnModelChanged, which reloads the
        /// editor's state from the new model; the default value is null.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(CellFieldTemplateModel), typeof(CellFieldModelEditor), new PropertyMetadata(null, OnModelChanged));

        public CellFieldModelEditor()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself on its first run, so focus moves to the field selector
            // only the first time the control is loaded, not each time it re-enters the visual
            // tree.
            Loaded -= OnLoaded;

            // fieldSelector is set in OnApplyTemplate, so if the template has no ColumnPicker
            // part, no focus is set.
            if (fieldSelector != null)
            {
                fieldSelector.Focus();
            }
        }

        static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all instances, so the instance is recovered
            // from the sender.
            var cfme = d as CellFieldModelEditor;

            if (cfme != null)
            {
                var newModel = e.NewValue as CellFieldTemplateModel;
               
               // A null model and a model whose GetEditStyle returns null both take the reset
               // branch below.
               var editStyle = newModel != null ? newModel.GetEditStyle() : null;
               
               if (editStyle != null)
               {
                   // Each style value goes through its property setter, so TextAttributes turns a
                   // null from the style into a new LabelAttributes, and the change-guarded
                   // setters raise PropertyChanged only for values that differ from the previous
                   // model's.
                   cfme.TextAttributes = editStyle.TextAttributes;
                   cfme.CellHorizontalAlignment = editStyle.HorizontalAlignment;
                   cfme.CellVerticalAlignment = editStyle.VerticalAlignment;
                   cfme.ElementBackground = editStyle.Background;
                   cfme.ItemWidth = editStyle.Width;
                   cfme.ItemMinWidth = editStyle.MinWidth;
                   cfme.ItemHeight = editStyle.Height;
                   cfme.TextMaxChars = editStyle.TextMaxChars;
                   cfme.TextWrapping = editStyle.TextWrapping;
                   cfme.WidthLengthType = editStyle.WidthLengthType;

               }
               else
               {
                   // The reset branch also clears ItemWidth, ItemMinWidth, ItemHeight and
                   // TextMaxChars, so no sizes carry over from the model that came before it.
                   cfme.TextAttributes = new LabelAttributes();
                   cfme.ItemWidth = null;
                   cfme.ItemMinWidth = null;
                   cfme.ItemHeight = null;
                   cfme.TextMaxChars = null;
                   // Assigning 0 gives each enum property its zero value; vertical alignment is
                   // written to its backing field rather than the property, so this reset raises
                   // no CellVerticalAlignment notification.
                   cfme.CellHorizontalAlignment = 0;
                   cfme.cellVerticalAlignment = 0;
                   cfme.ElementBackground = null;
                   cfme.TextWrapping = 0;
                   cfme.WidthLengthType = 0;
               }

                // With a null model, FieldName and FieldTitle keep whatever values they had,
                // because only a non-null model overwrites them.
                if (newModel != null)
                {
                    cfme.FieldName = newModel.FieldName;
                    cfme.FieldTitle = newModel.FieldTitle;
                }

                // These refreshes come after the properties are set because each picker chooses
                // its selected item from the editor's properties, not from the model; each returns
                // early when its part is missing or Model is null.
                cfme.UpdateFieldSelector();
                cfme.UpdateVerticalAlignmentPicker();
                cfme.UpdateTextWrappingPicker();
                // The width box takes the new model's cap first, so the new width is not cut to the
                // previous model's percentage cap.
                if (cfme.txtItemWidth != null)
                {
                    // Any width type other than Percentage, including Fit and Fixed, clears the
                    // cap.
                    cfme.txtItemWidth.Maximum = cfme.WidthLengthType == LengthType.Percentage ? 100 : (decimal?)null;
                    cfme.UpdateItemWidthControl();
                }
                // Refreshed last; if setting its selection changes it,
                // OnLeghtEditorSelectionChanged runs and applies the visibility and row heights
                // for the new width type.
                cfme.UpdateLenghtEditor();
            }
        }

        public CellFieldTemplateModel Model
        {
            get { return (CellFieldTemplateModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// Source of the merge-field tree in the field selector; UpdateFieldSelector does nothing
        /// while this is null, so it must be set before Model is assigned or the template is
        /// applied for the tree to fill.
        /// </summary>
        public IMergeDataLoader DataLoader { get; set; }

        #region Other properties
        private bool isHidden;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value has not changed.
        /// </summary>
        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                isHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }
        #endregion

        #region Cell Content
        private MergeFieldSelector fieldSelector;
        #endregion

        #region Cell Style
        #region Text Style
        private LabelAttributes textAttributes;

        public LabelAttributes TextAttributes
        {
            get { return textAttributes; }
            set
            {
                // Null is replaced by a new LabelAttributes, so after any assignment readers and
                // bindings get a non-null value.
                textAttributes = value ?? new LabelAttributes();
                OnPropertyChanged("TextAttributes");
            }
        }
        #endregion Text Style

        #region Size

		/// <summary>
		/// Template parts found in OnApplyTemplate; each stays null when the template lacks a part
		/// of that name.
		/// </summary>
		private TextBox txtMinWidth;
		private TextBox txtHeight;		private SilverComboBox lenghtEditor;
		private SilverNumericTextBox txtItemWidth;
		/// <summary>
		/// Grid rows around the minimum-width box; OnLeghtEditorSelectionChanged sets them to 0 to
		/// hide that row, or to 26 and 5 to show it for percentage widths.
		/// </summary>
		private RowDefinition minWidthRowDefinition;
		private RowDefinition minWidthSeparatorRowDefinition;
		#endregion Size

		#region Cell Alignment
		private TextBox txtMaxChars;
        private SilverComboBox verticalAlignmentPicker;
        private SilverComboBox textWrappingPicker;
        #endregion Cell Alignment

		#region Background Color

		private DesignerColor elementBackground;

        public DesignerColor ElementBackground
        {
            get { return elementBackground; }
            set
            {
                elementBackground = value;
                OnPropertyChanged("ElementBackground");
            }
        }

        #endregion Cell Background Color
        #endregion Cell Style

        #region Cell Properties
        private string fieldName;
        private string fieldTitle;
        private string stringFormat;
		private string nullString;
        /// <summary>
        /// Nullable sizes: null means no size was given, and the reset branch of OnModelChanged
        /// sets all of them back to null.
        /// </summary>
        private double? itemWidth;
		private double? itemMinWidth;
        private LengthType widthLengthType;
        private double? itemHeight;
        private int? textMaxChars;
        private Report.TextWrapping textWrapping;

        private TemplateHorizontalAlignment cellhorizontalAlignment;
        private TemplateVerticalAlignment cellVerticalAlignment;
        #endregion Cell Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, so a control with no bindings raises nothing and does
            // not throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region CellContent Properties
        /// <summary>
        /// Set from the model in OnModelChanged and from the user's pick in FieldSelectorChanged.
        /// </summary>
        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
                OnPropertyChanged("FieldName");
            }
        }

        public string FieldTitle
        {
            get { return fieldTitle; }
            set
            {
                fieldTitle = value;
                OnPropertyChanged("FieldTitle");
            }
        }

        public string StringFormat
        {
            get { return stringFormat; }
            set
            {
                stringFormat = value;
                OnPropertyChanged("StringFormat");
            }
        }

        public string NullString
        {
            get { return nullString; }
            set
            {
                nullString = value;
                OnPropertyChanged("NullString");
            }
        }

        #endregion

        #region TextBox Style Properties

        #region TextAlignment
        public TemplateHorizontalAlignment CellHorizontalAlignment
        {
            get { return cellhorizontalAlignment; }
            set
            {
                cellhorizontalAlignment = value;
                // The notification carries the property name, so a binding to
                // CellHorizontalAlignment is told about changes made from code.
                this.OnPropertyChanged("CellHorizontalAlignment");
            }
        }

        /// <summary>
        /// Unlike CellHorizontalAlignment, this setter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        public TemplateVerticalAlignment CellVerticalAlignment
        {
            get
            {
                return cellVerticalAlignment;
            }
            set
            {
                if (cellVerticalAlignment != value)
                {
                    cellVerticalAlignment = value;
                    OnPropertyChanged("CellVerticalAlignment");
                }
            }
        }
        #endregion TextAlignment

        #region Size

        /// <summary>
        /// Written from the edit style in OnModelChanged and from the width box in
        /// OnTxtItemWidthTextChanged; only a changed value raises PropertyChanged.
        /// </summary>
        public double? ItemWidth
        {
            get { return itemWidth; }
            set
            {
                if (itemWidth != value)
                {
                    itemWidth = value;
                    OnPropertyChanged("ItemWidth");
                }
            }
        }

	    public double? ItemMinWidth
	    {
			get { return itemMinWidth; }
			set
			{
				if (itemMinWidth != value)
				{
					itemMinWidth = value;
					OnPropertyChanged("ItemMinWidth");
				}
			}
	    }

		/// <summary>
		/// Setting this property alone does not change which width boxes are shown or the width
		/// cap; that layout is applied only in OnLeghtEditorSelectionChanged and, for the cap, in
		/// OnModelChanged.
		/// </summary>
		public LengthType WidthLengthType
		{
			get { return widthLengthType; }
			set
			{
				if (widthLengthType != value)
				{
					widthLengthType = value;
					OnPropertyChanged("LengthType");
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
                    this.OnPropertyChanged("ItemHeight");
                }
            }
        }

        #endregion

        #region Cell Alignment and wrapping

        /// <summary>
        /// Bound two-way to txtMaxChars through IntToTextConverter, so typed text reaches this
        /// property only after that converter has processed it.
        /// </summary>
        public int? TextMaxChars
        {
            get { return textMaxChars; }
            set
            {
                if (textMaxChars != value)
                {
                    textMaxChars = value;
                    this.OnPropertyChanged("TextMaxChars");
                }
            }
        }

        public Report.TextWrapping TextWrapping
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
        #endregion Cell Alignment and wrapping
        #endregion

        /// <summary>
        /// This can run again when the template is reapplied, so each part that carries an event
        /// handler is first unhooked from its old instance, and no handler stays attached to a
        /// discarded part or is attached twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The row definitions are fetched first because OnLeghtEditorSelectionChanged writes
            // their heights and may run as soon as UpdateLenghtEditor selects an item later in
            // this method.
            minWidthRowDefinition = this.GetTemplateChild("MinWidthRowDefinition") as RowDefinition;
            minWidthSeparatorRowDefinition = this.GetTemplateChild("MinWidthSeparatorRowDefinition") as RowDefinition;

            if (fieldSelector != null)
            {
                fieldSelector.SelectedElementChanged -= FieldSelectorChanged;
            }

            fieldSelector = this.GetTemplateChild("ColumnPicker") as MergeFieldSelector;

            if (fieldSelector != null)
            {
                fieldSelector.SelectedElementChanged += FieldSelectorChanged;

                // The tree is filled here as well because OnModelChanged may have run before this
                // part existed.
                UpdateFieldSelector();
            }
            

            #region Size
	        txtHeight = this.GetTemplateChild("txtHeight") as TextBox;

            if (txtHeight != null)
            {
                // The source is the control itself, so edits in the box write ItemHeight through
                // DoubleToTextConverter, and changes to ItemHeight reach the box through
                // PropertyChanged.
                txtHeight.SetBinding(TextBox.TextProperty, new Binding
                {
                    Path = new PropertyPath("ItemHeight"),
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = new DoubleToTextConverter()
                });
            }
            #endregion

            #region Cell Alignment
            txtMaxChars = this.GetTemplateChild("txtMaxChars") as TextBox;

            if (txtMaxChars != null)
            {
                txtMaxChars.SetBinding(TextBox.TextProperty, new Binding
                {
                    Path = new PropertyPath("TextMaxChars"),
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = new IntToTextConverter()
                });
            }

            if (verticalAlignmentPicker != null)
            {
                verticalAlignmentPicker.SelectionChanged -= OnVerticalAlignmentPickerSelectionChanged;
            }

            verticalAlignmentPicker = this.GetTemplateChild("VerticalAlignmentPicker") as SilverComboBox;

            if (verticalAlignmentPicker != null)
            {
                verticalAlignmentPicker.SelectionChanged += OnVerticalAlignmentPickerSelectionChanged;
                // If setting the selection raises SelectionChanged, the handler writes the same
                // value back, and the change-guarded setter then raises no notification.
                UpdateVerticalAlignmentPicker();
            }

            if (textWrappingPicker != null)
            {
                textWrappingPicker.SelectionChanged -= OnTextWrappingPickerSelectionChanged;
            }

            textWrappingPicker = this.GetTemplateChild("TextWrappingPicker") as SilverComboBox;

            if (textWrappingPicker != null)
            {
                textWrappingPicker.SelectionChanged += OnTextWrappingPickerSelectionChanged;
                UpdateTextWrappingPicker();
            }
            #endregion Cell Alignment

			#region Size


			// The width box has no binding: its TextChanged handler pushes its numeric Value into
			// ItemWidth, and UpdateItemWidthControl pushes ItemWidth back into it.
			if (txtItemWidth != null)
			{
				txtItemWidth.TextChanged -= OnTxtItemWidthTextChanged;
			}

			txtItemWidth = this.GetTemplateChild("txtItemWidth") as SilverNumericTextBox;

			if (txtItemWidth != null)
			{
				txtItemWidth.TextChanged += OnTxtItemWidthTextChanged;
				// If writing Value here fires TextChanged, ItemWidth is set to that same number.
				UpdateItemWidthControl();
			}


			txtMinWidth = this.GetTemplateChild("txtMinWidth") as TextBox;

            if (txtMinWidth != null)
            {
                txtMinWidth.SetBinding(TextBox.TextProperty, new Binding {
                    Path = new PropertyPath("ItemMinWidth"),
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = new DoubleToTextConverter()
                });
            }
          

            if (lenghtEditor != null)
            {
                lenghtEditor.SelectionChanged -= OnLeghtEditorSelectionChanged;
            }

            lenghtEditor = this.GetTemplateChild("LenghtTypeEditor") as SilverComboBox;

            if (lenghtEditor != null)
            {
                lenghtEditor.SelectionChanged += OnLeghtEditorSelectionChanged;
                // Called last so that txtItemWidth, txtMinWidth and both row definitions are
                // already fetched when a selection change applies the width-type layout.
                UpdateLenghtEditor();
            }
	           
			#endregion Size
        }

        #region Data Methods

        private void UpdateFieldSelector()
        {
            // All three are needed, because the tree is built from DataLoader and the selection
            // comes from Model; this is called from both OnApplyTemplate and OnModelChanged, and
            // whichever call finds all three present fills the tree.
            if (fieldSelector == null || Model == null || DataLoader == null)
                return;

            // A new root is built on every call, so each model change or template application
            // rebuilds the tree from DataLoader.
            fieldSelector.DataModelRoot = new RootMergeEditorNodeModel(DataLoader);
            // The selection is taken from the Model, not from FieldName, so a field picked in the
            // editor is replaced by the model's field whenever this runs.
            fieldSelector.UpdateSelection(Model.FieldName, Model.FieldTitle);
        }
        #endregion Data Methods

        private void FieldSelectorChanged(object sender, MergeFieldSelectedArgs mergeFieldSelectedArgs)
        {
            // Only the editor's properties change; the Model is left as it was.
            FieldName = mergeFieldSelectedArgs.FieldName;
            FieldTitle = mergeFieldSelectedArgs.FieldTitle;
        }

        #region Cell Alignment methods & properties
        private void UpdateVerticalAlignmentPicker()
        {
            if (verticalAlignmentPicker == null)
                return;
            if (Model == null)
                return;

            // The items are the enum's member names as strings and the selection is matched by
            // name, so ItemsSource is set before SelectedItem.
            verticalAlignmentPicker.ItemsSource = EnumUtility.GetNames(typeof(TemplateVerticalAlignment));
            verticalAlignmentPicker.SelectedItem = Enum.GetName(typeof(TemplateVerticalAlignment), this.CellVerticalAlignment);
        }

        private void OnVerticalAlignmentPickerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If nothing is selected, the cast yields null and that null is passed to
            // EnumUtility.GetValue unchanged.
            var stringValue = verticalAlignmentPicker.SelectedItem as string;
            this.CellVerticalAlignment = EnumUtility.GetValue<TemplateVerticalAlignment>(stringValue);
        }

        private void UpdateTextWrappingPicker()
        {
            if (textWrappingPicker == null)
                return;
            if (Model == null)
                return;

            textWrappingPicker.ItemsSource = EnumUtility.GetNames(typeof(Report.TextWrapping));
            textWrappingPicker.SelectedItem = Enum.GetName(typeof(Report.TextWrapping), this.TextWrapping);
        }
        #endregion Cell Alignment methods & properties

        #region Size methods and properties
		/// <summary>
		/// This method does not check txtItemWidth for null, so every caller checks it first; the
		/// current UI culture is cloned so the zero-decimal setting applies only to this box and
		/// not to the rest of the thread.
		/// </summary>
		private void UpdateItemWidthControl()
        {
            var nfi = (CultureInfo) CultureInfo.CurrentUICulture.Clone();
            nfi.NumberFormat.NumberDecimalDigits = 0;
            nfi.NumberFormat.PercentDecimalDigits = 0;
            txtItemWidth.Culture = nfi;

            // A null ItemWidth shows as 0, and if that raises TextChanged, ItemWidth becomes 0
            // instead of null.
            txtItemWidth.Value = ItemWidth == null ? (decimal)0 : Convert.ToDecimal(ItemWidth.Value);
        }

		/// <summary>
		/// Does nothing until both the combo box part and a Model exist, like the other picker
		/// refreshes.
		/// </summary>
		private void UpdateLenghtEditor()
        {
            if (lenghtEditor == null)
                return;
            if (Model == null)
                return;

            lenghtEditor.ItemsSource = EnumUtility.GetNames(typeof(LengthType));
			lenghtEditor.SelectedItem = Enum.GetName(typeof(LengthType), WidthLengthType);
        }

        private void OnTextWrappingPickerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var stringValue = textWrappingPicker.SelectedItem as string;
            this.TextWrapping = EnumUtility.GetValue<Report.TextWrapping>(stringValue);
        }

		private void OnLeghtEditorSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var stringValue = lenghtEditor.SelectedItem as string;
			this.WidthLengthType = EnumUtility.GetValue<LengthType>(stringValue);

            // The branches also use txtMinWidth and both row definitions, so a template that has
            // txtItemWidth needs those parts too.
            if (txtItemWidth != null)
            {
                // Fit hides both width boxes and collapses both rows; Fixed shows only the width
                // box and removes the cap; Percentage shows both boxes, caps the width at 100 and
                // restores the row heights.
                if (WidthLengthType == LengthType.Fit)
                {
                    txtItemWidth.Visibility = Visibility.Collapsed;
                    txtMinWidth.Visibility = Visibility.Collapsed;
                    minWidthRowDefinition.Height = new GridLength(0);
                    minWidthSeparatorRowDefinition.Height = new GridLength(0);
                }
                else if (WidthLengthType == LengthType.Fixed)
                {
                    txtItemWidth.Visibility = Visibility.Visible;
                    txtItemWidth.Maximum = null;
                    txtMinWidth.Visibility = Visibility.Collapsed;
                    minWidthRowDefinition.Height = new GridLength(0);
                    minWidthSeparatorRowDefinition.Height = new GridLength(0);
                }
                else if (WidthLengthType == LengthType.Percentage)
                {
                    txtItemWidth.Visibility = Visibility.Visible;
                    txtMinWidth.Visibility = Visibility.Visible;
                    txtItemWidth.Maximum = 100;
                    // Example: a width of 150 switched to Percentage becomes Math.Min(100, 150) =
                    // 100, and if the text changes, TextChanged carries 100 into ItemWidth.
                    txtItemWidth.Value = Math.Min(100, (decimal) txtItemWidth.Value);
                    minWidthRowDefinition.Height = new GridLength(26);
                    minWidthSeparatorRowDefinition.Height = new GridLength(5);
                }
            }
		}

        private void OnTxtItemWidthTextChanged(object sender, TextChangedEventArgs e)
		{
		    // Runs on each text change, so ItemWidth follows every keystroke rather than waiting
		    // for the box to lose focus.
		    ItemWidth = Convert.ToDouble(txtItemWidth.Value);
		}
	    #endregion Size  
    }
}
