/*
 * Property editor for a list of form outcome path names. ReadValue shows the current string array
 * as one comma-separated line. The button opens an OutcomePathsSelector seeded with the form's
 * outbound scenario names and the current selection, then writes the chosen paths back and
 * refreshes the text.
 */
namespace Welnotec.Controls.Editors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using NorbeTix.UI.Controls.PropertyGrid;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Core.FormDesignerModel;
    using NorbeTix.UI.Providers;

    public partial class FormOutcomePathsSelector : EditorBase
    {
        public FormOutcomePathsSelector()
        {
            this.InitializeComponent();
        }

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return PropertyEditorLabelPlacement.Left; }
        }

        public override void ReadValue()
        {
            var currentPaths = this.GetValue<string[]>(false);
            // A null value shows as empty text; {"A","B"} shows as "A, B".
            if (null == currentPaths)
                currentPaths = new string[0];
            this.txtSelectedPaths.Text = String.Join(", ", currentPaths);
        }

        private void OnSelectPathsButtonClick(object sender, RoutedEventArgs e)
        {
            var formDesigner = this.GetProvidedStuff<ISilverForm>();
            // Without a form in the provided context there are no scenario names to offer, so the
            // click does nothing.
            if (formDesigner == null) return;

            var pathsSelector = new OutcomePathsSelector(formDesigner.OutboundScenarioNames, GetValue<string[]>(false));
            pathsSelector.PathsSelected += this.OnNewPathsSelected;

            pathsSelector.Show();
        }

        private void OnNewPathsSelected(object sender, OutcomePathSelectorEventArgs e)
        {
            SetValue(e.Paths);
            // Reads the value back so the text box shows what was just stored.
            ReadValue();
        }
    }
}
