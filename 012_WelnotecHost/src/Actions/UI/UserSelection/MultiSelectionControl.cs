/*
 * Lets a user pick several choices by moving them between two SelectableItemList boxes: the left
 * holds the choices not yet picked, the right the picked ones. Setup splits the choices by whether
 * their Id is in the current selection, the arrow buttons move the highlighted items across, and
 * GetSelectedValues reads back every Id in the right list, highlighted or not.
 */
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Actions.Common;

namespace Welnotec.Host.Actions.UI.UserSelection
{
    /// <summary>
    /// Multi selection with two lists: the available choices on the left, the picked ones on the
    /// right, and buttons that move the highlighted items across.
    /// </summary>
    public class MultiSelectionControl : UserControl, ISelectableItemsList
    {
        private readonly ISettableItemList source = new SelectableItemList { MinHeight = 120, MinWidth = 120 };
        private readonly ISettableItemList target = new SelectableItemList { MinHeight = 120, MinWidth = 120 };

        public MultiSelectionControl()
        {
            Grid layoutRoot = new Grid();
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            UIElement sourceView = (UIElement)source;
            layoutRoot.Children.Add(sourceView);

            StackPanel buttons = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) };
            Button add = new Button { Content = ">", Margin = new Thickness(0, 0, 0, 4) };
            // GetAndRemoveSelection takes the highlighted items out of the left list before
            // AddItems appends them to the right one, so a moved item is never in both lists; with
            // nothing highlighted, nothing moves.
            add.Click += (s, e) => target.AddItems(source.GetAndRemoveSelection());
            Button remove = new Button { Content = "<" };
            remove.Click += (s, e) => source.AddItems(target.GetAndRemoveSelection());
            buttons.Children.Add(add);
            buttons.Children.Add(remove);
            Grid.SetColumn(buttons, 1);
            layoutRoot.Children.Add(buttons);

            UIElement targetView = (UIElement)target;
            Grid.SetColumn(targetView, 2);
            layoutRoot.Children.Add(targetView);

            this.Content = layoutRoot;
        }

        public void Setup(MakeMultiSelectionType selectionType, ActionSelectionItem[] choices, string[] currentSelection)
        {
            // Example: choices with Ids a, b and c and a current selection of [b] leave a and c on
            // the left and b on the right; a null selection puts every choice on the left.
            source.Setup(choices, currentSelection, true);
            target.Setup(choices, currentSelection, false);
        }

        /// <summary>The values of the picked choices (all items of the right list).</summary>
        public string[] GetSelectedValues()
        {
            return target.GetSelectedValues();
        }
    }
}
