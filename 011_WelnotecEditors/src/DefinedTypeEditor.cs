/*
 * A labeled property editor that shows a DefinedTypeControl with its label placed above it. Writes
 * are first moved onto the UI thread and then stored with SetValue.
 */
using NorbeTix.UI.Core;
using Welnotec.Editors.Controls;
using DecisionsFramework.SL;
namespace Welnotec.Editors
{
    public class DefinedTypeEditor : LabeledEditorBase
    {
        private DefinedTypeControl editor;

        public DefinedTypeEditor()
            : base()
        {
            editor = new DefinedTypeControl();
            // The editor's content is the control itself, so the control's buttons are what the
            // user sees.
            this.Content = editor;
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return PropertyEditorLabelPlacement.Above; }
        }
        /// <summary>
        /// Reads the value from the model
        /// </summary>
        public override void ReadValue()
        {
            object o = GetValue();
        }

        /// <summary>
        /// Writes the value and save it into the model
        /// </summary>
        /// <param name="value"></param>
        protected virtual void WriteValue(object value)
        {
            // When this runs off the UI thread, it calls itself again through SafeSend and
            // returns, so SetValue only ever runs on the UI thread.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.SafeSend(() =>
                {
                    WriteValue(value);
                });
                return;
            }
            SetValue(value);
        }
    }
}
