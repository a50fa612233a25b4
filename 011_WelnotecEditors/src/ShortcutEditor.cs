using System.Windows.Controls;
using System.Windows.Input;
using DecisionsFramework.Design;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Themes;

namespace Welnotec.Editors {
    /// <summary>
    /// Editor to record keyboard shortcuts
    /// </summary>
    public sealed class ShortcutEditor : LabeledEditorBase {
        /// <summary>
        /// Text box used to record the shortcuts
        /// </summary>
        private TextBox box;
        /// <summary>
        /// Shortcut recorded
        /// </summary>
        private ShortcutInfo shortcut = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="ShortcutEditor"/> class.
        /// </summary>
        public ShortcutEditor() {
            box = new TextBox();
            ThemeManager.SetStyleKey(box, "PropertyGridTextBox");
            box.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            // Hook into keydown and key up to record the user's keys
            box.KeyDown += new KeyEventHandler(OnBoxKeyDown);
            box.KeyUp += new KeyEventHandler(OnBoxKeyUp);

            Content = box;
        } // ShortcutEditor constructor

        /// <summary>
        /// Listen to this event to get the keys that the user is pressing live
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event data</param>
        private void OnBoxKeyDown(object sender, KeyEventArgs e) {

            // Don't do anything on the tab key.
            if (e.Key == Key.Tab) {
                return;
            } // if key is tab, return

            // A modifier key pressed on its own gives no key name; the modifiers are
            // recorded below from the keyboard state
            // (WPF reports an Alt combination as Key.System, with the key in SystemKey.)
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            string keyName = key == Key.Alt || key == Key.Shift || key == Key.Ctrl || key == Key.RightAlt || key == Key.RightShift || key == Key.RightCtrl ? string.Empty : key.ToString();

            // Each key press starts a fresh shortcut, so only the last key down before key up is
            // kept; modifier flags are reset here and set again from the live keyboard state.
            shortcut = new ShortcutInfo() { KeyName = keyName, Alt = false, Control = false, Shift = false };

            // Record if shift, ctrl or alt was being held
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                shortcut.Shift = true;
            } // if the shift modifier was in the flags, set that property

            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt) {
                shortcut.Alt = true;
            } // if the alt modifier was in the flags, set that property

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
                shortcut.Control = true;
            } // if the control modifier was in the flags, set that property

            // Handled stops the text box from inserting the typed character, so the box only ever
            // shows the formatted shortcut.
            box.Text = GetText(shortcut);
            e.Handled = true;
        } // OnBoxKeyDown

        /// <summary>
        /// Builds the display text with Control outermost, then Alt, then Shift, e.g. Ctrl+Shift+S
        /// gives "Control + Shift + S". A lone modifier gives a trailing "Control + " with an empty
        /// key name.
        /// </summary>
        private string GetText(ShortcutInfo shortcutInfo) {
            if (shortcutInfo == null) {
                return "[not set]";
            } // if shortcutInfo is null, return not set

            string text = shortcutInfo.KeyName;

            if (shortcutInfo.Shift) {
                text = "Shift + " + text;
            } // if shift was held
            if (shortcutInfo.Alt) {
                text = "Alt + " + text;
            } // if alt was held
            if (shortcutInfo.Control) {
                text = "Control + " + text;
            } // if control was held

            // Only reached with empty text when no key name and no modifier was recorded.
            if (string.IsNullOrWhiteSpace(text)) {
                return "[not set]";
            } // if text is empty or whitespace return not set

            return text;
        } // GetText

        /// <summary>
        /// The value is written once per key up, and only if a key down recorded something since
        /// the last write; releasing a second key after that writes nothing.
        /// </summary>
        private void OnBoxKeyUp(object sender, KeyEventArgs e) {
            if (shortcut != null) {
                SetValue(shortcut);
            } // if shortcut isn't null
            shortcut = null;
        } // OnBoxKeyUp

        /// <summary>
        /// While the box has focus, grid refreshes are skipped so they cannot overwrite a shortcut
        /// being recorded.
        /// </summary>
        protected override bool ShouldReadValue() {
            return !IsFocused;
        }

        /// <summary>
        /// Called when the parent property grid wants this editor to push the current value to the editor.
        /// </summary>
        public override void ReadValue() {
            box.Text = GetText(GetValue<ShortcutInfo>());
        }
    }
}
