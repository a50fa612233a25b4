/*
 * Lets the user pick a merge field for a text-merge session and stores the chosen field name as
 * the property value. The selector is built in Initialize, not the constructor, because it needs
 * two editor configuration values: a required session id and an optional list of allowed types.
 * ReadValue does nothing until Initialize has created the selector.
 */
using System;
using NorbeTix.UI.Controls.PropertyGrid;
using System.Windows;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.RichText;
using Welnotec.Editors.Controls;
using NorbeTix.UI.Controls.RichText.Internal;

namespace Welnotec.Editors {
    /// <summary>
    /// Merge field selector entry.
    /// </summary>
    public class TextMergeFieldSelectorEditor : EditorBase {
		private MergeFieldSelector selector = null;
		private string textMergeSessionId = null;
		private string[] allowedTypes = null;

        /// <summary>
        /// init
        /// </summary>
        public TextMergeFieldSelectorEditor() {
            // HorizontalContentAlignment is defined in the 'EditorBase'
			this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
		}

        /// <summary>
        /// Setting it to left (means the label is in top left position) in order to look better 
        /// </summary>
        public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement {
            get { return NorbeTix.UI.Core.PropertyEditorLabelPlacement.Left; }
        }

        /// <summary>
        /// Initializes the editor
        /// </summary>
		public override void Initialize(IContextProvider provider, PropertyNodeInformation context) {
			allowedTypes = provider.GetEditorConfigurationValue<string[]>(context.NodePath, "AllowedTypes");
			textMergeSessionId = provider.GetEditorConfigurationValue<String>(context.NodePath, "SessionId");

			// A null or empty session id throws before any selector is built, so Content is never
			// set.
			if (String.IsNullOrEmpty(textMergeSessionId))
				throw new Exception("TextMerge session is not provided");

			TextMergeFieldSelectorDataLoader dataLoader = new TextMergeFieldSelectorDataLoader(textMergeSessionId);
			// Types are restricted only when ArrayUtilities.IsEmpty reports the allowed list as
			// non-empty.
			dataLoader.RestrictTypes = !DecisionsFramework.Utilities.ArrayUtilities.IsEmpty(allowedTypes);
			dataLoader.AllowedTypes = allowedTypes;

            selector = new MergeFieldSelector 
            { 
                DataModelRoot = new RootMergeEditorNodeModel(dataLoader), 
                HorizontalAlignment = HorizontalAlignment.Stretch, 
                MakeSameWidth = true,
                DialogWidth = 100
            };

			selector.SelectedElementChanged += (sender, e) =>
			{                
				// ReadValue passes this same field name back to UpdateSelection.
				SetValue(e.FieldName);                
			};

			Content = selector;
            // The selector exists before the base call, so any ReadValue reached from it finds a
            // non-null selector.
            base.Initialize(provider, context);
		}

        /// <summary>
        /// Updates the selection
        /// </summary>
		public override void ReadValue()
		{
            if (selector != null) selector.UpdateSelection(GetValue<string>(), null);
        }
	}
}
