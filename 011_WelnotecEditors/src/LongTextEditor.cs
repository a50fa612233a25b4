/*
 * Edits a string property through a multi-line, wrapping text box inside a labeled editor. The
 * typed text is written back through SetTextBoxValue when the box loses focus or when SubmitValue
 * is called. Incoming values are shown through ReadValue, which is skipped while the editor
 * reports focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace Welnotec.Editors
{
    public class LongTextEditor : LabeledEditorBase
    {
        TextBox textBox;



        public LongTextEditor()
        {
            textBox = new TextBox();

            ThemeManager.SetStyleKey(textBox, "PropertyGridTextBox");

            this.Content = textBox;

            this.textBox.LostFocus += this.OnEditorLostFocus;
            // With wrapping and AcceptsReturn, Enter inserts a line break instead of ending the
            // edit, and the vertical scrollbar appears only once the text is taller than the box.
            textBox.TextWrapping = TextWrapping.Wrap;
            textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            textBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
            textBox.AcceptsReturn = true;

        }

        protected override bool ShouldReadValue()
        {
            return !IsFocused;
        }

        public override void ReadValue()
        {
            string s = this.GetValue<string>();
            // A null value from the property becomes an empty string, so the box is never given
            // null.
            textBox.Text = string.IsNullOrEmpty(s) ? string.Empty : s;
        }

        void OnEditorLostFocus(System.Object sender, RoutedEventArgs e)
        {
            this.SetTextBoxValue(textBox);
        }

        protected virtual string GetTextBoxValue() {
            return this.GetValue<string>();
        }

        protected virtual void SetTextBoxValue(TextBox box)
        {
            this.SetValue(box.Text);
        }

        /// <summary>
        /// The base submit runs first, and then the current text is written.
        /// </summary>
        public override void SubmitValue()
        {
            base.SubmitValue();
            this.SetTextBoxValue(textBox);

        }

        public override void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, NorbeTix.UI.Controls.PropertyGrid.PropertyNodeInformation context)
        {
            // The box height comes from the "Height" entry in the editor configuration for this
            // node path, and it is applied before base initialization runs.
            int height = provider.GetEditorConfigurationValue<int>(context.NodePath,"Height");
            textBox.Height = height;
            base.Initialize(provider,context);
        }

        public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement
        {
	        get {
    	        return NorbeTix.UI.Core.PropertyEditorLabelPlacement.LeftTop;
	        }
        }
    }
}
