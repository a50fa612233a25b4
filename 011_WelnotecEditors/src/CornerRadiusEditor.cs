/*
 * Property grid editor for a CornerRadius value, with its label placed above it. Initialize
 * creates a CornerThicknessEditorControl and subscribes to its PropertyChanged. ReadValue loads
 * the stored CornerRadius into that control through SetupDialog, and every property change in the
 * control writes GetCornerRadius back with SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using System.ComponentModel;

namespace Welnotec.Editors
{
    public class CornerRadiusEditor : EditorBase
    {
        Controls.CornerThicknessEditorControl editor;
        
        public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement
        {
            get { return NorbeTix.UI.Core.PropertyEditorLabelPlacement.Top; }
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            // When Initialize runs again, this detaches the previous control so it no longer
            // writes values.
            if (this.editor != null)
                this.editor.PropertyChanged -= this.OnEditorPropertyChanged;

            editor = new Controls.CornerThicknessEditorControl();

            if (this.editor != null)
                this.editor.PropertyChanged += this.OnEditorPropertyChanged;

            Content = editor;

            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Top;
            // Content and alignment are set before the base initialization runs.
            base.Initialize(provider, context);
        }

        public override void ReadValue()
        {
            System.Windows.CornerRadius value = GetValue<System.Windows.CornerRadius>();
            this.editor.SetupDialog(value);
        }

        private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetValue(this.editor.GetCornerRadius());
        }
    }
}
