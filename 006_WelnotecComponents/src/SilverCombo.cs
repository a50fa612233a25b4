using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NorbeTix.UI.Controls;

namespace Welnotec.Components
{
    /// <summary>
    /// Drop down list form input: one item is picked from the static or bound list and goes out
    /// under the Selected Item Data Name.
    /// </summary>
    [SilverComponent("Drop Down")]
    public class SilverCombo : ListBase<SilverComboBox>
    {
        public SilverCombo()
            : base(new Size(120, 25))
        {
        }

        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.Single;
        }

        public override void SetItemsSource(Tuple<string, object>[] source)
        {
            TypedContent.DisplayMemberPath = "Item1";
            TypedContent.ItemsSource = source ?? new Tuple<string, object>[0];
        }

        /// <summary>
        /// Selects the first shown item whose text matches, or nothing.
        /// </summary>
        public override void SetSelectedItems(Tuple<string, object>[] items)
        {
            var shown = (TypedContent.ItemsSource as IEnumerable<Tuple<string, object>>) ?? new Tuple<string, object>[0];
            TypedContent.SelectedItem = shown.FirstOrDefault(s => (items ?? new Tuple<string, object>[0]).Any(i => i.Item1 == s.Item1));
        }

        protected override object[] GetSelectedItems()
        {
            var selected = TypedContent.SelectedItem as Tuple<string, object>;
            return selected == null ? new object[0] : new[] { selected.Item2 };
        }
    }
}
