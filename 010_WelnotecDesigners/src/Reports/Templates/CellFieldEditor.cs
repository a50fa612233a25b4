/*
 * Lets the user pick a report field for a field cell from a combo box filled with the report
 * context's available fields. When the template is applied, the combo box is found, its selection
 * handler is attached, and its items and current selection are loaded from ReportContext and
 * CellTemplate. Each selection change copies the field's name and display name into FieldName and
 * FieldTitle. CellEditorContent reads these, together with StringFormat, NullString and IsHidden,
 * when the user confirms. Every property setter raises PropertyChanged.
 */
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Report.Service.Comunication;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Reports.Templates
{
    public partial class CellFieldEditor : Control, INotifyPropertyChanged
    {
        // Dependency Properties
        // **********************************************************************************
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register("CellTemplate", typeof(CellFieldTemplate), typeof(CellFieldEditor), new PropertyMetadata(null));

        // Fields
        // **********************************************************************************
        private SilverComboBox comboBox;
        /// <summary>
        /// These hold the values the confirm step copies into the CellFieldTemplate; fieldName and
        /// fieldTitle follow the combo box selection.
        /// </summary>
        private string fieldName;
        private string fieldTitle;
        private bool isHidden;
        private string stringFormat;
        private string nullString;

        /// <summary>
        /// Must be set before the template is applied, or the combo box stays empty.
        /// </summary>
        private DesignReportContext reportContext;

		// Constructor 
		// **********************************************************************************
        public CellFieldEditor()
        {
            this.InitializeComponent();

            this.Loaded += this.OnLoaded;
        }

		// Methods
		// **********************************************************************************
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching first means focus moves to the combo box only on the first Loaded event.
            this.Loaded -= this.OnLoaded;

			if (this.comboBox != null) this.comboBox.Focus();
		}

		// Properties
		// **********************************************************************************
		public CellFieldTemplate CellTemplate
        {
            get { return (CellFieldTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        public DesignReportContext ReportContext 
        {
            get => this.reportContext; 
            set => this.reportContext = value;
        }

        public string FieldName
        {
            get { return this.fieldName; }
            set
            {
                this.fieldName = value;
                this.OnPropertyChanged("FieldName");
            }
        }

        public string FieldTitle
        {
            get { return this.fieldTitle; }
            set
            {
                this.fieldTitle = value;
                this.OnPropertyChanged("FieldTitle");
            }
        }

        public bool IsHidden
        {
            get { return this.isHidden; }
            set
            {
                this.isHidden = value;
                this.OnPropertyChanged("IsHidden");
            }
        }

        public string StringFormat
        {
            get { return this.stringFormat; }
            set
            {
                this.stringFormat = value;
                this.OnPropertyChanged("StringFormat");
            }
        }

        public string NullString
        {
            get { return this.nullString; }
            set
            {
                this.nullString = value;
                this.OnPropertyChanged("NullString");
            }
        }

        // Methods
        // **********************************************************************************
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

			// The old part's handler is removed so a reapplied template does not leave a stale
			// subscription.
			if (this.comboBox != null)
			{
				this.comboBox.SelectionChanged -= this.OnComboBoxSelectionChanged;
            }

            this.comboBox = this.GetTemplateChild("ColumnPicker") as SilverComboBox;

            if (this.comboBox != null)
            {
                // The handler is attached before UpdateComboBox, so any selection change made
                // while loading reaches FieldName and FieldTitle.
                this.comboBox.SelectionChanged += OnComboBoxSelectionChanged;
                this.UpdateComboBox();
            }
        }

		/// <summary>
		/// Fills the combo box from ReportContext.AvailableFields, showing each item's DisplayName,
		/// and selects the item whose FieldName equals the template's. With no match the selection
		/// is null; with null AvailableFields the list is empty. Nothing happens until the combo
		/// box, CellTemplate and ReportContext are all present.
		/// </summary>
		private void UpdateComboBox()
		{
			if (this.comboBox == null) return;
            if (this.CellTemplate == null) return;

            if (this.ReportContext != null)
            {
                var items = this.ReportContext.AvailableFields ?? new ReportFieldInfo[] { };
                this.comboBox.ItemsSource = items;
                this.comboBox.DisplayMemberPath = "DisplayName";

                this.comboBox.SelectedItem = items.FirstOrDefault(item => item.FieldName == this.CellTemplate.FieldName);
            }
        }

        /// <summary>
        /// FieldTitle takes the display name shown in the list, not the field name. A cleared
        /// selection, or one that is not a ReportFieldInfo, sets both to null.
        /// </summary>
        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = this.comboBox.SelectedItem as ReportFieldInfo;

			if (selectedItem != null)
            {
                FieldName = ((ReportFieldInfo)this.comboBox.SelectedItem).FieldName;
                FieldTitle = ((ReportFieldInfo)this.comboBox.SelectedItem).DisplayName;
            }
            else
            {
                FieldName = FieldTitle = null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on every set, even when the value is unchanged.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
