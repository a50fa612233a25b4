/*
 * Represents one navigation item as a node in the left tree and wraps a LeftTreeModel that holds
 * its children. The label comes from the item's alias when useAlias is set, otherwise from its
 * custom or plain label. Refresh recomputes the label and the node's action list on a worker
 * thread, then posts the UI updates back. SetView links the node to its rendered SilverNode so
 * SelectView can select it later. FindNode and FindNodes search the already loaded subtree breadth
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using Welnotec.Host.Models;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.SL;
using Welnotec.Host.NavigationData;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Controls;

namespace Welnotec.Host.Models
{
    public sealed class LeftNodeModel : SilverNodeModelBase<LeftTreeModel>, ISilverUINodeModel, ISilverNodeActionModel, ISilverNodeActionAsyncModel
    {
        private static Log logger = SilverLog.CreateLog("LeftNodeModel");
        private NavigationItem item;
        private SilverNode silverNode;
        private bool hasActions;
        /// <summary>
        /// Cached action headers for the synchronous GetActions path; the array starts empty and
        /// only Refresh fills it.
        /// </summary>
        private ActionHeader[] nodeActions = new ActionHeader[0];
        /// <summary>
        /// When true, the alias takes precedence over the custom and plain labels; LeftTreeModel
        /// sets it for children of the Favorites folder.
        /// </summary>
        private bool useAlias;

        public LeftNodeModel(NavigationItem item, bool useAlias = false)
            : base(new LeftTreeModel(item))
        {
            logger.LogDebug((object)null, "Model created for node {0}", item.CustomLabel ?? item.Label);

            this.item = item;
            this.useAlias = useAlias; ;

            // The label falls back in order: alias (only with useAlias), then CustomLabel, then
            // Label. A null alias therefore drops through to the next choice.
            if (this.useAlias)
                this.Label = item.Alias;


            if (this.Label == null)
                Label = item.CustomLabel ?? item.Label;
        }

        internal NavigationItem NavigationItem { get { return this.item; } }

        public bool HasActions
        {
            get { return hasActions; }
            set
            {
                this.hasActions = value;
                // Raises the change notification so bound views can show or hide the actions
                // indicator.
                this.OnPropertyChanged("HasActions");
            }
        }

        public void SetView(UIElement element)
        {
            // Any element that is not a SilverNode leaves silverNode null, and SelectView then
            // does nothing.
            this.silverNode = element as SilverNode;
        }

        internal void SelectView()
        {
            if (silverNode == null)
                return;

            // Selection touches the view, so a call from a worker thread is sent to the UI thread
            // and runs again there.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(this.SelectView);
                return;
            }
            else
            {
                LeftNodeModel node = this;
                // Items hidden from the tree have no visible row, so the loop climbs parent by
                // parent to the nearest ancestor shown in the tree and selects that one. If there
                // is none, nothing is selected.
                while (node != null && !node.item.ShowInTree)
                    node = (LeftNodeModel)node.ParentNode;

                if (node != null)
                {
                        node.silverNode.Selected = true;
                    
                }
            }
        }

        #region ISilverNodeActionModel Members

        public ContextMenuItem[] GetActions()
        {
            // Builds the menu from whatever nodeActions held after the last Refresh; before any
            // Refresh this is an empty array.
            return ContextMenuItemsBuilder.BuildFolderActions(nodeActions, item.EntityClassName, item.EntityId, item.ParentId);
        }

        #endregion

        #region ISilverNodeActionAsyncModel Members

        public IContextMenuItemsLoader Loader
        {
            // Every read creates a new loader, so each menu opening reads the actions again
            // instead of reusing nodeActions.
            get { return new LeftNodeActionsLoader(this.item); }
        }

        #endregion

        #region ISilverNodeRefreshableModel Members

        public void Refresh()
        {
            // Refresh reloads the item and may block, so it first moves off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(this.Refresh);
                return;
            }
            
            // Reset before reloading, so a missing frontend controller leaves only the item's own
            // actions.
            nodeActions = new ActionHeader[0];

            this.item.Refresh();

            if ((Application.Current as App).FrontendController != null)
                nodeActions = (Application.Current as App).FrontendController.GlobalActions;

            // Union drops duplicate headers according to the type's equality and keeps the global
            // actions first.
            nodeActions = nodeActions.Union(this.item.GetActionHeaders()).ToArray();

            // Favorites and Recent always reload, forcing initialization even if the children were
            // never loaded. Other folders reload only when their model is initialized, the item
            // reports children, none are shown and no load is running.
            if (item.FolderId == NavigationItemStorage.Favorites.FolderId 
                || item.FolderId == NavigationItemStorage.Recent.FolderId)
            {
                this.Model.RefreshNodes(true);
            }
            else if (this.Model.IsInitialized && this.item.HasChildren && this.Model.Nodes.Length == 0 && !this.Model.IsBusy)
            {
                this.Model.RefreshNodes();
            }

            SilverDispatcher.Send(() =>
                {
                    // The label is cleared first so the fallback chain below runs against the
                    // refreshed item just as it does in the constructor.
                    this.Label = null;

                    if (useAlias)
                        this.Label = item.Alias;  

                    if (Label == null)
                        Label = item.CustomLabel ?? item.Label;

                    // Any header at all, global or item-specific, turns on HasActions.
                    this.HasActions = nodeActions.Count() > 0;
                    // A node without children is marked initialized so the tree does not wait for
                    // a child load that never comes.
                    if (!this.item.HasChildren && !this.Model.IsInitialized)
                        this.Model.IsInitialized = true;
                });
        }

        #endregion

        /// <summary>
        /// Breadth-first search that returns the first matching node, starting with this one.
        /// Children of nodes whose model is not initialized are never visited, so unloaded branches
        /// are neither searched nor loaded.
        /// </summary>
        internal LeftNodeModel FindNode(Predicate<LeftNodeModel> filter)
        {
            var queue = new Queue<LeftNodeModel>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                
                var result = filter(node);
                if (result)
                {
                    return node;
                }

                if (node.Model.IsInitialized)
                {
                    var children = node.Model.Nodes.Cast<LeftNodeModel>().ToArray();
                    if (children != null && children.Length > 0)
                    {
                        foreach (var x in children)
                            queue.Enqueue(x);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same breadth-first walk as FindNode but collects every match in visit order,
        /// and returns an empty list when nothing matches.
        /// </summary>
        internal IEnumerable<LeftNodeModel> FindNodes(Predicate<LeftNodeModel> filter)
        {
            var returnNodes = new List<LeftNodeModel>();
            var queue = new Queue<LeftNodeModel>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                var node = queue.Dequeue();

                var result = filter(node);
                if (result)
                {
                    returnNodes.Add(node);
                }

                if (node.Model.IsInitialized)
                {
                    var children = node.Model.Nodes.Cast<LeftNodeModel>().ToArray();
                    if (children != null && children.Length > 0)
                    {
                        foreach (var x in children)
                            queue.Enqueue(x);
                    }
                }
            }

            return returnNodes;
        }
    }
}
