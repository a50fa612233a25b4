/*
 * Turns a filter string into matching tree node models for a picker.
 */
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    public interface IPickerSearchModel
    {
        ISilverNodeModel[] Search(string filter);
    }
}
