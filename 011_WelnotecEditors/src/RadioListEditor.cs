using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Controls.Editors;

namespace Welnotec.Editors
{
    /// <summary>
    /// Radio button list for a string property: one button per choice of the "values" editor
    /// configuration; the chosen one is the value.
    /// </summary>
    public class RadioListEditor : LabeledEditorBase
    {
        private readonly RadioButtonList list;
        private bool isReading;

        public RadioListEditor()
        {
            list = new RadioButtonList();
            list.SelectionChanged += OnSelectionChanged;
            Content = list;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            list.ItemsSource = provider.GetEditorConfigurationValue<string[]>(context.NodePath, "values");
            base.Initialize(provider, context);
        }

        public override void ReadValue()
        {
            if (IsDuringSet)
                return;
            isReading = true;
            try
            {
                list.SelectedItem = GetValue<string>();
            }
            finally
            {
                isReading = false;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isReading)
                return;
            SetValue(list.SelectedItem as string);
        }
    }
}
