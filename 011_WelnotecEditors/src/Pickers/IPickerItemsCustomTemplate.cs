/*
 * Lets an implementer supply its own WPF DataTemplate for picker items.
 */
using System.Windows;

namespace Welnotec.Editors.Pickers
{
    public interface IPickerItemsCustomTemplate
    {
        DataTemplate CustomDataTemplate { get; }
    }
}
