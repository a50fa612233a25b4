/*
 * Child window that hosts a text editor and acts as that editor's merge data loader, offering the
 * field names passed to its constructor as the only choices. Text and AllowFormatting pass
 * straight through to the inner editor. The OK and Cancel buttons set DialogResult, which the
 * caller reads after Closed.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;

namespace Welnotec.Components.Editors
{
    public partial class RowLinkTextEditorDialog : SilverChildWindow, IMergeDataLoader, IPersistPopupSize
    {
        /// <summary>
        /// Field names offered for merging. If null or empty, the loader returns null.
        /// </summary>
        private string[] fields;

        public RowLinkTextEditorDialog(string[] fields)
        {
            this.InitializeComponent();
            this.DefaultWindowSize = new Size(640, 480);

            this.fields = fields;
            this.editor.DataLoader = this;
        }

        public string Text
        {
            get { return this.editor.Text; }
            set { this.editor.Text = value; }
        }

        public bool AllowFormatting
        {
            get { return this.editor.AllowFormatting; }
            set { this.editor.AllowFormatting = value; }
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        bool IMergeDataLoader.IsLoadingAsync
        {
            // Reports asynchronous loading, and LoadData throws if it is called on the UI thread.
            get { return true; }
        }

        string IMergeDataLoader.GetLabel(string path)
        {
            // Returns null for every path.
            return null;
        }

        string[] IMergeDataLoader.LoadData(string path)
        {
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method can't be called on the UI thread.");

            // Only the root path, null or empty, returns a copy of the field names. Any other path
            // returns null, so the fields form a single flat level.
            if (string.IsNullOrEmpty(path))
            {
                if (fields == null || fields.Length == 0)
                    return null;

                return fields.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Constant identifier returned for IPersistPopupSize, the same for every instance.
        /// </summary>
        public string WindowId { get { return "RowLinkTextEditorDialog"; } }
    }
}
