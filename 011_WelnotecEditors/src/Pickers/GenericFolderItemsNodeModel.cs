using System;
using System.Threading;
using DecisionsFramework.SL;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    /// <summary>
    /// Folder node whose own items are listed beside the tree: LoadItems fetches them off the UI
    /// thread through LoadItemsInternal and raises ItemsLoaded, or ErrorLoadingItems on failure.
    /// </summary>
    public abstract class GenericFolderItemsNodeModel<T> : GenericFolderNodeModel<T>, IPickerItemsModel where T : ISilverTreeModel
    {
        private PickerItem[] items;
        private bool isLoading;

        protected GenericFolderItemsNodeModel(string label, T children)
            : base(label, children)
        {
        }

        public bool HasLoadedItems
        {
            get { return items != null; }
        }

        public PickerItem[] Items
        {
            get { return items ?? new PickerItem[0]; }
        }

        public event EventHandler ItemsLoaded;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> ErrorLoadingItems;

        /// <summary>
        /// Loaded items are kept; a second call while loading or after it does nothing.
        /// </summary>
        public void LoadItems()
        {
            if (isLoading || items != null)
                return;
            isLoading = true;
            new Thread(() =>
            {
                try
                {
                    PickerItem[] loaded = LoadItemsInternal() ?? new PickerItem[0];
                    SilverDispatcher.Send(() =>
                    {
                        items = loaded;
                        isLoading = false;
                        if (ItemsLoaded != null) ItemsLoaded(this, EventArgs.Empty);
                    });
                }
                catch (Exception ex)
                {
                    SilverDispatcher.Send(() =>
                    {
                        isLoading = false;
                        if (ErrorLoadingItems != null) ErrorLoadingItems(this, new SilverTreeAsyncModelErrorArgs(ex));
                    });
                }
            }).Start();
        }

        /// <summary>
        /// Runs on a worker thread; may call services.
        /// </summary>
        protected abstract PickerItem[] LoadItemsInternal();
    }
}
