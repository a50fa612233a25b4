using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Controls;

namespace Welnotec.Editors
{
    /// <summary>
    /// Array editor shown as a list of links (LinkArrayControl): each row opens its Edit, Remove
    /// and Move actions. Rows are labelled by GetPropertyItemLabels and may be sorted, so the
    /// selection is read and set by array position (GetSelectedItemArrayIndex,
    /// SelectItemByArrayIndex). The editor configuration values "canEdit", "canAdd", "canDelete",
    /// "canMove" (all on when absent) and "sortOrder" set what the list offers.
    /// </summary>
    public class LinkArrayEditor : ArrayEditor
    {
        private readonly LinkArrayControl links;
        private ArraySortOrder sortOrder = ArraySortOrder.None;

        public LinkArrayEditor()
        {
            this.Template = EditorsResources.LabeledEditorTemplate;
            links = new LinkArrayControl();
            links.OnAddClick = (s, e) => OnAddClick(s, e);
            links.OnEditClick = (s, e) => OnEditClick(s, e);
            links.OnDeleteClick = (s, e) => OnDeleteClick(s, e);
            links.OnMoveUpClick = (s, e) => OnMoveUpClick(s, e);
            links.OnMoveDownClick = (s, e) => OnMoveDownClick(s, e);
            links.Initialize(true);
            Content = links;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            links.Initialize(
                Flag(provider, context, "canEdit"),
                Flag(provider, context, "canAdd"),
                Flag(provider, context, "canDelete"),
                Flag(provider, context, "canMove"));
            object order = provider.GetEditorConfigurationValue(context.NodePath, "sortOrder");
            if (order is ArraySortOrder)
                sortOrder = (ArraySortOrder)order;
            base.Initialize(provider, context);
        }

        private static bool Flag(IContextProvider provider, PropertyNodeInformation context, string key)
        {
            object value = provider.GetEditorConfigurationValue(context.NodePath, key);
            return !(value is bool) || (bool)value;
        }

        /// <summary>
        /// Labels of the items, in array order; by default those of the context's list node.
        /// </summary>
        protected virtual string[] GetPropertyItemLabels()
        {
            ContextListPropertyNode node = this.context == null ? null : this.context.EditorContext.PropertyNode as ContextListPropertyNode;
            return node == null || node.ItemLabels == null ? new string[0] : node.ItemLabels;
        }

        protected override void RefreshList()
        {
            links.SetItems(GetPropertyItemLabels(), null, null, sortOrder);
        }

        /// <summary>
        /// Array index of the selected row, or -1 when nothing is selected.
        /// </summary>
        protected int GetSelectedItemArrayIndex()
        {
            return links.GetSelectedItemArrayIndex();
        }

        protected void SelectItemByArrayIndex(int index)
        {
            links.SelectItemByArrayIndex(index);
        }

        protected int GetItemsCount()
        {
            return links.GetItemsCount();
        }

        /// <summary>
        /// The base actions work on the array position of the selected row.
        /// </summary>
        protected override int SelectedArrayIndex
        {
            get { return GetSelectedItemArrayIndex(); }
        }

        protected override int ItemCount
        {
            get { return GetItemsCount(); }
        }
    }
}
