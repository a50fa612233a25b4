using System.Linq;
using Welnotec.Controls.Editors;

namespace Welnotec.Editors
{
    /// <summary>
    /// Check list for a string-array property: every choice of the "values" editor configuration
    /// is a check box, and the checked ones, in list order, are the value.
    /// </summary>
    public class CheckListEditor : ChoiceListEditor
    {
        public CheckListEditor() : base(new CheckedListBox()) { }

        protected override void ReadChoices()
        {
            string[] value = GetValue<string[]>() ?? new string[0];
            List.SelectedItems.Clear();
            foreach (object item in List.Items)
                if (value.Contains(item as string))
                    List.SelectedItems.Add(item);
        }

        protected override void WriteChoices()
        {
            SetValue(List.Items.Cast<object>().Where(i => List.SelectedItems.Contains(i)).Select(i => i as string).ToArray());
        }
    }
}
