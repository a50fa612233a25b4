/*
 * Represents one search hit as a selectable tree leaf that is also a picker item source holding
 * exactly one item. The node has no child nodes and serves as its own tree model. Its single item
 * can be built on demand from the constructor arguments, so the loading members do no work and the
 * loading events are never raised.
 */
using System;
using NorbeTix.UI.Tree;
using System.Windows;

namespace Welnotec.Editors.Pickers
{
    public class SingleElementSearchResultModel : ISilverNodeModel, ISilverTreeModel, IPickerItemsModel
    {
        object data;
        string label;

        public SingleElementSearchResultModel(string label, object data)
        {
            this.label = label;
            this.data = data;
        }

        public ISilverNodeModel[] Nodes
        {
            // A new empty array on every call, which makes this node a leaf.
            get { return new ISilverNodeModel[0]; }
        }

        public string Label
        {
            get { return label; }
        }

        public string ImageURI
        {
            get { return String.Empty; }
        }

        private ISilverNodeModel parentNode;
        public ISilverNodeModel ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

        public ISilverTreeModel Children { get { return this; } }

        public bool IsSelectable
        {
            get { return true; }
        }

        public Style Style
        {
            get { return null; }
        }

        public Style LeafStyle
        {
            get { return null; }
        }

        public string StyleThemeKey
        {
            get { return String.Empty; }
        }

        public string LeafStyleThemeKey
        {
            get { return String.Empty; }
        }

        public string NodeIconStyleKey
        {
            get { return String.Empty; }
        }

        public bool ShowCheckBox
        {
            get { return false; }
        }

        PickerItem[] items;
        public PickerItem[] Items
        {
            get
            {
                // Built on first access from the constructor's label and data; the same array is
                // returned on every later call.
                if (items == null)
                {
                    items = new PickerItem[] { new PickerItem(label, data) };
                }
                return items;
            }
        }

        public bool HasLoadedItems
        {
            // The item is built synchronously on demand, so there is never anything to wait for.
            get { return true; }
        }

        public void LoadItems()
        {
        }

        public event EventHandler ItemsLoaded
        {
            // Handlers are discarded because no asynchronous load ever happens and the event is
            // never raised.
            add { }
            remove { }
        }

        public event EventHandler<NorbeTix.UI.Tree.SilverTreeAsyncModelErrorArgs> ErrorLoadingItems
        {
            add { }
            remove { }
        }
    }
}
