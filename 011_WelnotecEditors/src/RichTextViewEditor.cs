/*
 * Displays a rich-text XML string read-only in a borderless, transparent RichTextBlock. Initialize
 * reads Height and ShowLabel from configuration: Height sizes the block, and ShowLabel decides
 * whether the label sits on top or is hidden. ReadValue copies the property string into the
 * block's Xml.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;



namespace Welnotec.Editors
{
    public class RichTextViewEditor : LabeledEditorBase
    {
        private RichTextBlock rtEditor;
        private string editorText;

        private PropertyEditorLabelPlacement labelPlacement;

        public RichTextViewEditor()
        {
            
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            int height = provider.GetEditorConfigurationValue<int>(context.NodePath, "Height");
            bool showLabel = provider.GetEditorConfigurationValue<bool>(context.NodePath, "ShowLabel");

            rtEditor = new RichTextBlock
            {
                BorderThickness = new Thickness(0),
                Background = null
            };
            // A Height of 0 becomes NaN, which lets the block size itself to its content; any
            // other value, for example 120, gives a fixed height.
            if (height == 0)
                rtEditor.Height = double.NaN;
            else
                rtEditor.Height = height;
            
            Content = rtEditor;

            // ShowLabel set to false removes the label entirely rather than moving it.
            labelPlacement = showLabel ? PropertyEditorLabelPlacement.Top : PropertyEditorLabelPlacement.None;

            // Called after Content and labelPlacement are set.
            base.Initialize(provider, context);
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return labelPlacement; }
        }

        public override void ReadValue()
        {
                // Guards against ReadValue running before Initialize has created the block.
                if (rtEditor != null)
                {
                    
                    rtEditor.Xml = GetValue<string>();
                }
                    
        }
    }
}
