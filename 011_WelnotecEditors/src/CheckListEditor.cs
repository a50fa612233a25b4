using System.Linq;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Controls.Editors;

namespace Welnotec.Editors
{
    /// <summary>
    /// Check list for a string-array property: every choice of the "values" editor configuration
    /// is a check box, and the checked ones, in list order, are the value.
    /// </summary>
    public class CheckListEditor : LabeledEditorBase
    {
        private readonly CheckedListBox list;
        private bool isReading;

        public CheckListEditor()
        {
            list = new CheckedListBox();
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
            string[] value = GetValue<string[]>() ?? new string[0];
            isReading = true;
            try
            {
                list.SelectedItems.Clear();
                foreach (object item in list.Items)
                    if (value.Contains(item as string))
                        list.SelectedItems.Add(item);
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
            SetValue(list.Items.Cast<object>().Where(i => list.SelectedItems.Contains(i)).Select(i => i as string).ToArray());
        }
    }
}
