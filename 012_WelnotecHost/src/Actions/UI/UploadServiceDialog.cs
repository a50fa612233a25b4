using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using Welnotec.Controls.General;
using FileData = DecisionsFramework.Data.DataTypes.FileData;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// Asks for a service package file and what it installs. Only the install types the action
    /// allows are offered; the first one offered is preselected.
    /// </summary>
    public class UploadServiceDialog : OKCancelDialog
    {
        private FileUpload upload;
        private readonly Dictionary<RadioButton, InstallType> installTypes = new Dictionary<RadioButton, InstallType>();

        public void SetupDialog(string title, string label, bool allowServiceDLL, bool allowWebDLL, bool allowSilverlightDLL, bool allowWebPages)
        {
            StackPanel panel = new StackPanel();
            upload = new FileUpload { Multiselect = false, Filter = "All Files (*.*)|*.*", FilterIndex = 1 };
            panel.Children.Add(upload);

            AddInstallType(panel, allowServiceDLL, "Service DLL", InstallType.Service);
            AddInstallType(panel, allowWebDLL, "Web DLL", InstallType.Web);
            AddInstallType(panel, allowSilverlightDLL, "Silverlight DLL", InstallType.Silverlight);
            AddInstallType(panel, allowWebPages, "Web Pages", InstallType.WebPages);

            base.SetupDialog(title, label, panel);
        }

        private void AddInstallType(StackPanel panel, bool allowed, string text, InstallType type)
        {
            if (!allowed) return;
            RadioButton option = new RadioButton { Content = text, GroupName = "InstallType", Margin = new Thickness(4, 2, 4, 2), IsChecked = installTypes.Count == 0 };
            installTypes.Add(option, type);
            panel.Children.Add(option);
        }

        /// <summary>The checked install type; Service when the action allows none.</summary>
        public InstallType GetInstallType()
        {
            foreach (KeyValuePair<RadioButton, InstallType> pair in installTypes)
            {
                if (pair.Key.IsChecked == true)
                    return pair.Value;
            }
            return InstallType.Service;
        }

        /// <summary>The selected file, or null when none was picked.</summary>
        public FileData GetFile()
        {
            return upload == null ? null : upload.GetFileData();
        }
    }
}
