using System.Collections.ObjectModel;
using System.Windows.Controls;
using NorbeTix.UI.Themes;
using DecisionsFramework.SL;

namespace Welnotec.Editors {
    /// <summary>
    /// Selector for themes
    /// </summary>
    public class ThemeSelector : LabeledEditorBase {
        /// <summary>
        /// Combo box of the available themes
        /// </summary>
        ComboBox themesCombo;
        ObservableCollection<string> themesCollection;
        bool themesLoaded;

        /// <summary>
        /// Initializes the combo box
        /// </summary>
        public ThemeSelector() {
            themesCombo = new ComboBox();
            themesCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
            themesCombo.ItemsSource = themesCollection;
            // Seeds the list with the current theme so the combo has a valid item before the
            // background load finishes.
            UpdateAvailableThemes(new string[] { ThemeManager.Instance.CurrentTheme });
            // Sets the style of the drop down
            ThemeManager.SetStyleKey(themesCombo, "ComboBox");
            Content = themesCombo;
            themesCombo.SelectionChanged += OnThemesComboSelectionChanged;

            // Theme definitions are read on a background thread; the list is filled back on the UI
            // thread.
            SilverDispatcher.StartSafeThread(InitializeThemesAsync);
        }

        /// <summary>
        /// Writes the set value to the grid
        /// </summary>
        public override void ReadValue() {
            base.ReadValue();
            string existingTheme = GetValue<string>();
            // An empty stored value, or one naming a theme not in the loaded list, falls back to the
            // current theme; setting the selection then writes that theme back through the
            // selection handler. Before the list has loaded, such a value waits for it.
            if (string.IsNullOrEmpty(existingTheme))
                existingTheme = ThemeManager.Instance.CurrentTheme;
            if (!themesCollection.Contains(existingTheme)) {
                if (!themesLoaded) return;
                existingTheme = ThemeManager.Instance.CurrentTheme;
            }
            themesCombo.SelectedItem = existingTheme;
        }

        /// <summary>
        /// Sets the value of the editor, when the combo box changes
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void OnThemesComboSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            SetValue((string)themesCombo.SelectedItem);
        }

        /// <summary>
        /// Reads the possible theme selection from the available theme definitions
        /// </summary>
        private void InitializeThemesAsync() {

            string[] themes = ThemeDefinition.GetAvailableThemes();

            SilverDispatcher.Send(() => { UpdateAvailableThemes(themes); themesLoaded = true; if (context != null) ReadValue(); });
        }

        /// <summary>
        /// Skips names already present, so the seeded current theme is not listed twice.
        /// </summary>
        private void UpdateAvailableThemes(string[] themes) {
            foreach (string s in themes) {
                if (!themesCollection.Contains(s))
                    themesCollection.Add(s);
            }
        }
    }
}
