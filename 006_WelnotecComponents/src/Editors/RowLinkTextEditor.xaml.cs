/*
 * Property editor showing a button that opens RowLinkTextEditorDialog with the "fields"
 * configuration and the current string value. The dialog's text is written back only when it
 * closes with a true result.
 */
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using DecisionsFramework;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;

namespace Welnotec.Components.Editors
{
    public partial class RowLinkTextEditor : EditorBase
    {
        public RowLinkTextEditor()
        {
            this.InitializeComponent();
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Top;
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            // None means the editor draws no separate property label.
            get { return PropertyEditorLabelPlacement.None; }
        }

        private void OnShowEditorButtonClick(object sender, RoutedEventArgs e)
        {
            var fields = context.GetConfigurationData<string[]>("fields") ?? new string[0];

            var dialog = new RowLinkTextEditorDialog(fields);
            dialog.Text = GetValue<string>();
            // Whether formatting is allowed is read from the "allowFormatting" configuration data.
            dialog.AllowFormatting = context.GetConfigurationData<bool>("allowFormatting");
            dialog.Closed += (s, a) =>
            {
                // A null DialogResult counts as cancel, leaving the value unchanged.
                if (dialog.DialogResult ?? false)
                    SetValue(dialog.Text);
            };
            dialog.Show();
        }
    }
}
