using System;
using System.Linq;
using System.Windows;
using DecisionsFramework.ServiceLayer.Services.Tagging;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors {
    /// <summary>
    /// Provides a representation for <see cref="String[]">tags</see>
    /// </summary>
    public class TagsEditor : LabeledEditorBase {
        /// <summary>
        /// Editor in use
        /// </summary>
        private readonly CompactTagsView editor;
        /// <summary>
        /// Constructs a new TagsEditor
        /// </summary>
        public TagsEditor() {
            editor = new CompactTagsView();
            editor.TagsChanged += TagsChanged;
            Content = editor;
        }
        /// <summary>
        /// Event handler for the CompactTagsView selection change.   
        /// </summary>
        private void TagsChanged(CompactTagsView sender, CompactTagsViewEventArgs args) {
            // Writes the whole current tag set on every change rather than the single tag that
            // changed.
            SetValue(editor.GetCurrentTags());
        }

        /// <summary>
        /// Called when editor should read its value.
        /// </summary>
        public override void ReadValue() {
            // Values that are not a string array, including null, leave the displayed tags
            // unchanged.
            object value = GetValue();
            if (value is string[])
                editor.SetTagsData((value as string[]).Select(t => new TagData() { Tag = t }).ToArray());
        }
    }
}
