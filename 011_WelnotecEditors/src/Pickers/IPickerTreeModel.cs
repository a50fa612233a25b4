/*
 * Describes a tree-backed picker: a navigation root, a search model, and conversions between
 * property values, labels and picked items.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    public interface IPickerTreeModel
    {
        ISilverNodeModel RootNavigationNode { get; }

        IPickerSearchModel SearchModel { get; }

        string GetLabelFromValue(object propertyValue);

        object GetValueFromPickedItem(PickerItem item);

        PickerItem[] Search(string searchText);
    }
}
