/*
 * Connects a CompactTagsView to the property grid value, which is stored as a dictionary that maps
 * each tag to its note. When tag data changes in the view, the handler builds a new dictionary
 * from the view's current tag data and writes it back. ReadValue goes the other way: it turns a
 * stored dictionary into an array of TagData and loads it into the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DecisionsFramework.ServiceLayer.Services.Tagging;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;

namespace Welnotec.Editors {
    /// <summary>
    /// Provides a representation for <see cref="String[]">tags</see> on forms.
    /// </summary>
    public class FormTagsEditor : LabeledEditorBase {
        /// <summary>
        /// Editor in use
        /// </summary>
        private readonly CompactTagsView editor;
        /// <summary>
        /// Constructs a new FormTagsEditor
        /// </summary>
        public FormTagsEditor() {
            editor = new CompactTagsView();
            editor.TagDataChanged += editor_TagDataChanged;
            Content = editor;
        }

        void editor_TagDataChanged(CompactTagsView sender, CompactTagDataViewEventArgs args) {
            var tDatas = editor.GetCurrentTagDatas();
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (var tData in tDatas) {
                // Dictionary.Add throws if two entries share the same Tag, so duplicate tags in
                // the view stop the handler before SetValue runs.
                dict.Add(tData.Tag, tData.TagNote);
            }
            SetValue(dict);
        }

        /// <summary>
        /// Called when editor should read its value.
        /// </summary>
        public override void ReadValue() {
            object value = GetValue();
            // Any other value, including null, leaves the view's tags unchanged.
            if (value is Dictionary<string, string>) { 
                var list = new List<TagData>();
                var dict = value as Dictionary<string, string>;
                foreach (var key in dict) {
                    list.Add(new TagData() { Tag = key.Key, TagNote = key.Value });
                }
                editor.SetTagsData(list.ToArray());
            }
        }
    }
}
