/*
 * Edits the text of a text cell and holds the values CellEditorContent copies back into the
 * CellTextTemplate on confirm. Assigning CellTemplate seeds Text from the template's text through
 * the property-changed callback. IsHidden, TextAttributes and CellHorizontalAlignment are plain
 * properties that raise PropertyChanged on each set. The TextBox part found in OnApplyTemplate
 * receives focus on the first Loaded event.
 */
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.Templates
{
    public partial class CellTextEditor : Control, INotifyPropertyChanged
    {
        // Dependency Properties
        // **********************************************************************************
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register("CellTemplate", typeof(CellTextTemplate), typeof(CellTextEditor), new PropertyMetadata(null,OnCellTemplateChanged));

        // Fields
        // **********************************************************************************
        private TextBox textControl;
        private string text;
        private bool isHidden;
        private LabelAttributes textAttributes;
        private TemplateHorizontalAlignment cellhorizontalAlignment;

        // Constructor 
        // **********************************************************************************
        public CellTextEditor()
        {
            this.InitializeComponent();
            this.Loaded += this.OnLoaded;
        }

		// Methods
		// **********************************************************************************
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Detaching first means focus is given only on the first Loaded event.
			this.Loaded -= this.OnLoaded;

			// Without a textControl part in the template, no focus is given.
			if (this.textControl != null) this.textControl.Focus();
		}

		/// <summary>
		/// Runs when CellTemplate changes; a null or non-text template sets Text to null. Only Text
		/// is seeded here, so the other properties keep their current values.
		/// </summary>
		private static void OnCellTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisInstance = d as CellTextEditor;
            if (thisInstance != null)
            {
                var template = e.NewValue as CellTextTemplate;
                thisInstance.Text = (template != null) ? template.Text : null;
            }
        }

		// Properties
		// **********************************************************************************
		public CellTextTemplate CellTemplate
        {
            get { return (CellTextTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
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
                // A null value is replaced by a new LabelAttributes, so the getter returns null
                // only before the first set.
                textAttributes = value ?? new LabelAttributes();
                OnPropertyChanged("TextAttributes");
            }
        }

        public TemplateHorizontalAlignment CellHorizontalAlignment
        {
            get { return cellhorizontalAlignment; }
            set
            {
                this.cellhorizontalAlignment = value;
                OnPropertyChanged("CellHorizontalAlignment");
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Looked up by name; a missing part, or one that is not a TextBox, leaves textControl
            // null.
            this.textControl = GetTemplateChild("textControl") as TextBox;
        }

        // INPC
        // **********************************************************************************
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Raised on every set, even when the value is unchanged.
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
