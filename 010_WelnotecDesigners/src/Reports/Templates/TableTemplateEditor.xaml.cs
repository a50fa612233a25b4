/*
 * Shows a table-template property in the property grid, with its label on top, and edits it in an
 * EditTableTemplateDialog. The dialog is filled with the current value and with field and image
 * data loaders built from the design report context. The edited template is written back only when
 * the dialog closes with a true result. Initialize may replace the dialog title with an
 * "EditorTitle" value from the editor configuration.
 */
namespace Welnotec.Designers.Reports.Templates
{
    using DecisionsFramework.Design.Properties;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.PropertyGrid;
    using NorbeTix.UI.Core;
    using Welnotec.Designers.Reports.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using NorbeTix.UI.Providers;
    using DecisionsFramework.Design.Report.Service.Comunication;
    using System.Windows.Media;

    public partial class TableTemplateEditor : EditorBase
    {
        /// <summary>
        /// Default title, used when the configuration gives none.
        /// </summary>
        private string dialogTitle = "Edit Table Template";

        public TableTemplateEditor()
        {
            this.InitializeComponent();
            this.AlwaysSave = true;
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get
            {
                return PropertyEditorLabelPlacement.Top;
            }
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            string title = provider.GetEditorConfigurationValue<string>(context.NodePath, "EditorTitle");
            // A null or empty configured title leaves the default in place.
            if(!String.IsNullOrEmpty(title))
                this.dialogTitle = title;

            base.Initialize(provider, context);
        }


        private void OnShowDialogClicked(object sender, RoutedEventArgs e)
        {
            var dlg = new EditTableTemplateDialog();
            dlg.WindowTitle = this.dialogTitle;
            dlg.TableTemplate = this.GetValue<DecisionsFramework.Design.Report.Matrix.IntersectionTemplate.TableTemplate>();
            DesignReportContext designContext = this.GetProvidedStuff<DesignReportContext>();
            // Both loaders are built from the same design report context.
            dlg.DataLoader = new ReportFieldsCalcMergeDataLoader(designContext);
            dlg.ImagesDataLoader = new ReportImagesDataLoader(designContext);

            // The value is written back only in this handler, after the dialog has closed.
            dlg.Closed += (s, a) =>
            {
                // A null DialogResult counts as cancel, so only an explicit true writes the edited
                // template.
                if (dlg.DialogResult ?? false)
                {
                    this.SetValue(dlg.TableTemplate);
                }
            };

            dlg.Show();
        }
    }
}
