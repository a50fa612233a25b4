/*
 * Describes a picker item source with a load call, a loaded flag, the Items array, and completion
 * and error events.
 */
using System;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    public interface IPickerItemsModel
    {
        bool HasLoadedItems { get; }

        void LoadItems();

        event EventHandler ItemsLoaded;

        event EventHandler<SilverTreeAsyncModelErrorArgs> ErrorLoadingItems;

        PickerItem[] Items { get; }
    }
}
