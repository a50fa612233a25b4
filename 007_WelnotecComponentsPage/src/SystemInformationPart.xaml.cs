/*
 * Builds a two-column grid of name and value rows that describe the running application and the
 * machine. InitializeSystemInformationData clears the grid, then for each pair from
 * GetSystemInformationData adds an auto-height row with a bold name cell in column 0 and a plain
 * value cell in column 1. Application settings are listed first, but only when
 * LocalServicesHelper.SilverApplication is non-null. Environment and culture entries are always
 * added. The constructor only sets the title, so rows appear once InitializeSystemInformationData
 * is called, and calling it again rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Components.Page
{
    /// <summary>
    /// SilverPart listing what the running client knows about itself and the system it runs on:
    /// the application's settings (ISilverApplication) and the machine's environment.
    /// </summary>
    public partial class SystemInformationPart : SilverPart
    {
        public SystemInformationPart()
        {
            InitializeComponent();
            this.Title = "System Information";
        }

        /// <summary>
        /// Fills the part with one row (name, value) per item of system information.
        /// </summary>
        public void InitializeSystemInformationData()
        {
            // Clearing both the cells and the row definitions makes a repeated call replace the
            // rows rather than append to them.
            informationGrid.Children.Clear();
            informationGrid.RowDefinitions.Clear();
            foreach (KeyValuePair<string, string> item in GetSystemInformationData())
            {
                // The index is read before the definition is added, so the first pair lands in row
                // 0, the second in row 1, and so on.
                int row = informationGrid.RowDefinitions.Count;
                informationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                AddCell(item.Key, row, 0, FontWeights.Bold);
                AddCell(item.Value, row, 1, FontWeights.Normal);
            }
        }

        private void AddCell(string text, int row, int column, FontWeight weight)
        {
            // A null value, such as a missing application name, shows as an empty cell. The right
            // margin of 10 keeps the value column apart from the names.
            TextBlock cell = new TextBlock { Text = text ?? string.Empty, FontWeight = weight, Margin = new Thickness(2, 2, 10, 2), TextWrapping = TextWrapping.Wrap };
            Grid.SetRow(cell, row);
            Grid.SetColumn(cell, column);
            informationGrid.Children.Add(cell);
        }

        private static List<KeyValuePair<string, string>> GetSystemInformationData()
        {
            List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
            ISilverApplication application = LocalServicesHelper.SilverApplication;
            // With no application, the list holds only the six environment and culture entries
            // that follow.
            if (application != null)
            {
                data.Add(new KeyValuePair<string, string>("Application", application.ApplicationName));
                data.Add(new KeyValuePair<string, string>("Runs In Portal", application.RunInPortal.ToString()));
                data.Add(new KeyValuePair<string, string>("Hosted", application.IsHosted.ToString()));
                data.Add(new KeyValuePair<string, string>("Isolated Storage", application.UseIsolatedStorage.ToString()));
                data.Add(new KeyValuePair<string, string>("Server Connected", application.IsSHMAvailable.ToString()));
                // The Theme row is added only when both the manifest and its theme exist.
                if (application.ApplicationManifest != null && application.ApplicationManifest.Theme != null)
                    data.Add(new KeyValuePair<string, string>("Theme", application.ApplicationManifest.Theme.Name));
            }
            data.Add(new KeyValuePair<string, string>("Operating System", Environment.OSVersion.ToString()));
            data.Add(new KeyValuePair<string, string>("Runtime Version", Environment.Version.ToString()));
            // The invariant culture keeps the processor count as plain digits.
            data.Add(new KeyValuePair<string, string>("Processors", Environment.ProcessorCount.ToString(CultureInfo.InvariantCulture)));
            data.Add(new KeyValuePair<string, string>("Culture", CultureInfo.CurrentCulture.Name));
            data.Add(new KeyValuePair<string, string>("UI Culture", CultureInfo.CurrentUICulture.Name));
            // The time is taken when the list is built, so the row shows a snapshot that does not
            // advance.
            data.Add(new KeyValuePair<string, string>("Local Time", DateTime.Now.ToString(CultureInfo.CurrentCulture)));
            return data;
        }
    }
}
