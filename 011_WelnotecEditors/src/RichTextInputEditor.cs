/*
 * Edits a rich-text string property in one of two modes, chosen by the UseDialog configuration
 * value. Inline mode hosts a RichTextEditor and writes its portable text back once typing pauses
 * for 250 ms. Dialog mode hosts a RichTextInputControl and writes back the XML text it reports
 * when text is entered. ReadValue pushes the stored string into whichever control is active, but
 * it only acts while Initialize is running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.RichText;
using Welnotec.Editors.Controls;
using System.Windows.Threading;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Editors
{
    /// <summary>
    /// Editor meant to work with strings that are formatted as rich text.
    /// The actual string will not contain valid XML that can be deserialized to object.
    /// </summary>
    public class RichTextInputEditor : LabeledEditorBase
    {
        /// <summary>
        /// Selects which of rtEditor and rtControl is in use; it is set from configuration on each
        /// Initialize call.
        /// </summary>
        private bool useDialog = false;

        private RichTextEditor rtEditor;
        private RichTextInputControl rtControl;
        private string editorText;
        /// <summary>
        /// True only for the span of Initialize, which is the only time ReadValue copies the value
        /// into the control.
        /// </summary>
        private bool isInitializing;
        /// <summary>
        /// Debounce timer for inline mode; every text change restarts it.
        /// </summary>
        private DispatcherTimer textChangedTimer;

        public RichTextInputEditor()
        {
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            isInitializing = true;

            useDialog = provider.GetEditorConfigurationValue<bool>(context.NodePath, "UseDialog");
            int height = provider.GetEditorConfigurationValue<int>(context.NodePath, "Height");

            if (!useDialog)
            {
                // Detaches from the previous editor so a re-initialized instance does not keep
                // writing values from a control that is no longer shown.
                if (rtEditor != null)
                    rtEditor.TextChanged -= OnEditorTextChanged;
                rtEditor = new RichTextEditor() { ToolbarDisplayMode = ToolbarDisplayMode.CondensedToolbarOnly };
                rtEditor.TextChanged += OnEditorTextChanged;
                rtEditor.Height = height;
                Content = rtEditor;
            }
            else
            {
                // Same detach step for dialog mode, applied to the previous input control.
                if (rtControl != null)
                    rtControl.TextEntered -= OnRichInputTextEntered;

                rtControl = new RichTextInputControl();
                rtControl.TextEntered += OnRichInputTextEntered;
                Content = rtControl;
            }
            textChangedTimer = new DispatcherTimer();
            textChangedTimer.Interval = TimeSpan.FromMilliseconds(250);
            textChangedTimer.Tick += OnTextChangedTimerTick;

            // Runs while isInitializing is still true, so a ReadValue call made from here loads
            // the stored text into the new control.
            base.Initialize(provider, context);
            isInitializing = false;
        }

        protected override bool ShouldReadValue()
        {
            // Skips refreshing from the property while the editor has focus, so incoming values do
            // not overwrite text being edited.
            return !IsFocused;
        }

        public override void ReadValue()
        {
            if (!isInitializing)
                return;
            

            editorText = GetValue<string>();

            // A null value leaves the control's current content unchanged.
            if (editorText == null) return;

            if (!useDialog)
            {
                if (rtEditor != null)
                    rtEditor.XmlText = editorText;
            }
            else
            {
                if (rtControl != null)
                    rtControl.Setup(editorText);
            }
        }

        private void OnTextChangedTimerTick(object sender, EventArgs e)
        {
            // Stops the timer so that each pause in typing writes the value only once.
            textChangedTimer.Stop();
            SetValue(rtEditor.GetPortableText());
        }

        private void OnEditorTextChanged(object sender, EventArgs e)
        {
            textChangedTimer.Stop();
            // Restarting on every change debounces typing: keystrokes 100 ms apart keep pushing
            // the tick back, and the value is written 250 ms after the last one.
            textChangedTimer.Start();
        }

        private void OnRichInputTextEntered(object sender, RichTextInputControl.TextEnteredEventArgs e)
        {
            // A null xmlText leaves the stored value untouched.
            if (e.xmlText != null)
                SetValue(e.xmlText);
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return PropertyEditorLabelPlacement.Top; }
        }
    }
}
