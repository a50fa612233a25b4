/*
 * Holds the export options editor. An ExportOptionsModel is created on first use and becomes the
 * data context. Setup fills it from the caller's defaults and the portal settings, and the radio
 * and checkbox handlers write the user's choices into it. Validate checks the multi-export
 * destination when the dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.IO;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Controls.ReportDesigner;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Core.Helpers;
using NorbeTix.UI.LocalServices;
using System.Reflection;
using Welnotec.Host.Actions.Handlers;
using DecisionsFramework.ServiceLayer.Services.ImportExport;

namespace Welnotec.Host.Actions.UI
{
    public partial class ExportOptionsControl : UserControl, IValidableEditor
    {
        /// <summary>
        /// Backing field for Model; it stays null until Model is first read or assigned.
        /// </summary>
        ExportOptionsModel model;

        public ExportOptionsModel Model 
        {
            // The getter assigns through the setter rather than the field, so the first read also
            // makes the model the DataContext, replacing the control that the constructor set.
            get
            {
                if (model == null)
                    Model = new ExportOptionsModel();

                return model;
            }
            set
            {
                // Assigning the same instance again does nothing, so the DataContext only changes
                // when the model really does.
                if (model != value)
                {
                    model = value;
                    this.DataContext = model;
                }
            }
        }

        public ExportOptionsControl()
        {
            InitializeComponent();
            // The combo box lists every member of ExportSubEntitiesOptions; the default value is
            // passed only to carry the enum type.
            cbSubEntities.ItemsSource = GetEnumValues(default(ExportSubEntitiesOptions));
            DataContext = this;
        }

        /// <summary>
        /// Single-item exports only get the sub-entity default. Multi-item exports also start on
        /// the server-folder option, with the caller's zip name and folder path filled in. The
        /// sub-entity option always comes from the portal settings and overwrites any earlier
        /// value.
        /// </summary>
        public void Setup(bool isMultiAction, string defaultZipFileName, string defaultFolderPath)
        {
            Model.IsMultiAction = isMultiAction;

            if (isMultiAction)
            {
                rbFolder.IsChecked = true;
                Model.ZipFileName = defaultZipFileName;
                Model.ServerFolderPath = defaultFolderPath;
            }

            ExportSubEntitiesOptions defaultSubEntitiesOption = LocalServicesHelper.PortalSettingsService.PortalSettings.DefaultExportSubEntitiesOption;
            Model.ExportSubEntities = defaultSubEntitiesOption;
        }

        /// <summary>
        /// The public static fields of an enum type are its named members, so reflection returns
        /// each of them boxed as Enum.
        /// </summary>
        public IEnumerable<Enum> GetEnumValues(Enum enumeration)
        {
            return enumeration
                .GetType()
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => (Enum)f.GetValue(enumeration));
        }

        /// <summary>
        /// Returns the first problem found, or null when the input is valid. Checks run only on a
        /// confirmed dialog in multi-item mode, and only for the destination whose radio button is
        /// checked. For example, a zip name of three spaces fails because it is trimmed before the
        /// empty test.
        /// </summary>
        public string[] Validate(bool? dialogResult)
        {
            if (dialogResult == true)
            {
                if (Model.IsMultiAction)
                {
                    if (rbFolder.IsChecked == true)
                    {
                        if (string.IsNullOrEmpty(Model.ServerFolderPath)) return new string[] { "Server folder is not defined" };
                        if (Model.ServerFolderPath.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1) return new string[] { "Server folder path contains invalid characters" };
                    }
                    if (rbZip.IsChecked == true)
                    {
                        if (string.IsNullOrEmpty(Model.ZipFileName.Trim())) return new string[] { "Zip file name is not defined" };
                        if (Model.ZipFileName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1) return new string[] { "Zip file name contains invalid characters" };
                    }
                }
            }
            return null;
        }

        private void rbFolder_Checked(object sender, RoutedEventArgs e)
        {
            Model.MultiExportLocation = MultiExportLocations.ServerFolder;
        }

        private void rbZip_Checked(object sender, RoutedEventArgs e)
        {
            Model.MultiExportLocation = MultiExportLocations.ZipInHomeFolder;
        }

        private void chkApproval_Checked(object sender, RoutedEventArgs e)
        {
            Model.RequireApproval = chkApproval.IsChecked == true;
        }
    }
}
