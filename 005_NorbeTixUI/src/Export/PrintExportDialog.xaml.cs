/*
 * Collects an export request from the user and hands it out as a PrintExportSettings through the
 * ShouldPrint or ShouldSendEmail event. The request holds a format picked by radio buttons, a view
 * from cmbView and, for PDF, an optional print template. The Print and Email handlers build
 * identical settings and close the dialog only when the subscribed handler returns true, so a
 * handler can keep it open by returning false. Print templates are fetched from the configuration
 * service the first time PDF is checked, on a separate thread, and are put into cmbTemplate inside
 * a SilverDispatcher.Send callback. The CSV button's visibility and enabled state follow
 * SupportsCSVExport.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.XamlConverters;
using BooleanToVisibilityConverter = NorbeTix.UI.XamlConverters.BooleanToVisibilityConverter;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NorbeTix.UI.Export
{
    public partial class PrintExportDialog : SilverChildWindow
    {
        private string folderId;
        private string pageId;

        /// <summary>
        /// Page form: the view list holds the single string "Page", which is not a Tuple, so
        /// SelectedView later resolves to an empty string. The default type only pre-checks its
        /// radio button; an unmatched value leaves none checked, and the click handlers then fall
        /// back to Html.
        /// </summary>
        public PrintExportDialog(string folderId, string pageId, PrintExporterType defaultExportType = PrintExporterType.Html)
        {
            InitializeComponent();

            this.folderId = folderId;
            this.pageId = pageId;
            this.cmbView.ItemsSource = new string[] { "Page" };
            this.cmbView.SelectedIndex = 0;

            if (defaultExportType == PrintExporterType.Html)
                this.rbHTML.IsChecked = true;
            else if (defaultExportType == PrintExporterType.PDF)
                this.rbPDF.IsChecked = true;
            else if (defaultExportType == PrintExporterType.XLS)
                this.rbXLS.IsChecked = true;
            else if (defaultExportType == PrintExporterType.CSV)
                this.rbCSV.IsChecked = true;

            // Both bindings use the dialog itself as source, so the CSV button's visibility
            // (through BooleanToVisibilityConverter) and its enabled state follow
            // SupportsCSVExport, which starts out false.
            this.rbCSV.SetBinding(VisibilityProperty, new Binding("SupportsCSVExport") { Source = this, Converter = new BooleanToVisibilityConverter() });
            this.rbCSV.SetBinding(IsEnabledProperty, new Binding("SupportsCSVExport") { Source = this });

        }

        /// <summary>
        /// Report form: pageId is left empty and the views replace the "Page" entry. Each Tuple
        /// shows Item1 in the list, while Item2 becomes SelectedView. A null or empty array leaves
        /// nothing selected (index -1).
        /// </summary>
        public PrintExportDialog(string folderId, string reportId, Tuple<string, string>[] views, PrintExporterType defaultExportType = PrintExporterType.Html)
            : this(folderId, string.Empty, defaultExportType)
        {
            this.cmbView.ItemsSource = views ?? new Tuple<string,string>[0];
            this.cmbView.DisplayMemberPath = "Item1";
            this.cmbView.SelectedIndex = views == null || views.Length == 0 ? -1 : 0;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        bool supportsCSVExport = false;
        /// <summary>
        /// The change notification is raised only on a real change, and it lets the two CSV
        /// bindings set in the constructor pick up the new value.
        /// </summary>
        public bool SupportsCSVExport {
            get { return this.supportsCSVExport; }
            set {
                if (this.supportsCSVExport == value)
                    return;
                this.supportsCSVExport = value;
                this.OnPropertyChanged("SupportsCSVExport");
            }
        }

        private void OnPrintButtonClick(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click does nothing and the dialog stays open.
            if (this.ShouldPrint != null)
            {                
                PrintExporterType type = PrintExporterType.Html;                
                // Html is used when no other format is checked.
                if (rbPDF.IsChecked == true)
                    type = PrintExporterType.PDF;
                else if (rbXLS.IsChecked == true)
                    type = PrintExporterType.XLS;
                else if (rbCSV.IsChecked == true)
                    type = PrintExporterType.CSV;
                // Example: with views [("Sales", "v1")] and "Sales" selected, SelectedView is
                // "v1"; in the page form it stays empty.
                string selectedView = string.Empty;
                Tuple<string, string> view = this.cmbView.SelectedItem as Tuple<string, string>;
                if (view != null)
                    selectedView = view.Item2;
                // The template id is included for every format, but PrintExporter reads it only
                // for PDF.
                if (this.ShouldPrint(new PrintExportSettings(this.folderId, this.pageId, type, selectedView, GetPrintTemplateID())))
                    this.Close();
            }
        }

        /// <summary>
        /// Builds the same settings as the Print button but hands them to ShouldSendEmail instead.
        /// </summary>
        private void OnEmailButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.ShouldSendEmail != null)
            {
                PrintExporterType type = PrintExporterType.Html;
                if (rbPDF.IsChecked == true)
                    type = PrintExporterType.PDF;
                else if (rbXLS.IsChecked == true)
                    type = PrintExporterType.XLS;
                else if (rbCSV.IsChecked == true)
                    type = PrintExporterType.CSV;
                string selectedView = string.Empty;
                Tuple<string, string> view = this.cmbView.SelectedItem as Tuple<string, string>;
                if (view != null)
                    selectedView = view.Item2;
                if (this.ShouldSendEmail(new PrintExportSettings(this.folderId, this.pageId, type, selectedView, GetPrintTemplateID())))
                    this.Close();
            }
        }

        public event Func<PrintExportSettings, bool> ShouldPrint;
        public event Func<PrintExportSettings, bool> ShouldSendEmail;

        private bool templateListLoaded = false;
        /// <summary>
        /// Shows the template picker only while PDF is checked. The flag is set before the load
        /// starts, so toggling PDF repeatedly triggers at most one query.
        /// </summary>
        private void OnPDFCheckStateChanged(object sender, RoutedEventArgs e)
        {
            if (rbPDF.IsChecked == true)
            {
                if (!templateListLoaded)
                {
                    templateListLoaded = true;
                    SilverDispatcher.StartSafeThread(LoadTemplateList);
                }
                lblTemplate.Visibility = Visibility.Visible;
                cmbTemplate.Visibility = Visibility.Visible;
            }
            else
            {
                lblTemplate.Visibility = Visibility.Collapsed;
                cmbTemplate.Visibility = Visibility.Collapsed;
            }
        }

        private void LoadTemplateList()
        {
            ConfigurationStorageServiceClient client = SilverServices.ConfigSerivce;
            AbstractUserContext currentContext = SilverServices.Context;
            // The IntersectFilter keeps only registrations that match both filters: element type
            // Page and sub-element type "PrintPageTemplate".
            ElementRegistration[] elementDetails = client.SearchConfigurationsByQuery(currentContext, new IntersectFilter()
            {
                FilterList = new BaseElementRegistrationFilter[] {
                    new ElementTypeFilter { Attributes = new ElementType[] { ElementType.Page }},
                    new SubElementTypeFilter { SubElementType = "PrintPageTemplate" },
                }
            });
            // The controls are touched only inside this Send callback. A null or empty result
            // disables the template box instead of filling it.
            SilverDispatcher.Send<ElementRegistration[]>(x =>
            {
                if (x == null || x.Length == 0)
                {
                    this.cmbTemplate.IsEnabled = false;
                }
                else
                {
                    this.cmbTemplate.DisplayMemberPath = "Name";
                    this.cmbTemplate.ItemsSource = x;
                }
            }, elementDetails);
        }

        private string GetPrintTemplateID()
        {
            // Returns null when no template is selected, including before the list has loaded.
            if (cmbTemplate.SelectedItem is ElementRegistration)
            {
                return ((ElementRegistration)cmbTemplate.SelectedItem).ComponentRegistrationId;
            }
            return null;
        }
    }
}
