using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.SL;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Components.Navigation
{
    /// <summary>
    /// Tree whose root model is a folder; it can walk down and expand folders one level at a time
    /// to reach and select any folder below the root.
    /// </summary>
    public sealed class NavigationTree : SilverTree
    {
        public NavigationTree()
        {
            this.RootModelNode = new NavigationRootNodeModel("");
        }

        public string RootFolderId
        {
            get
            {
                NavigationRootNodeModel root = this.RootModelNode as NavigationRootNodeModel;
                if (root == null)
                    return String.Empty;
                return root.FolderId;
            }

            set
            {
                // Rebuilding the root model throws away every loaded node, so setting the same id
                // again is skipped.
                if (RootFolderId == value)
                    return;
                this.RootModelNode = new NavigationRootNodeModel(value);
            }
        }

        /// <summary>
        /// Null or blank id clears the selection. Otherwise the work moves off the UI thread,
        /// because the walk below blocks while nodes load.
        /// </summary>
        internal void SelectNode(string folderId)
        {
            if (String.IsNullOrWhiteSpace(folderId))
            {
                SilverDispatcher.Send(() =>
                {
                    this.SelectedNode = null;
                });
            }
            else
            {
                // leave the UI thread so the nodes can be loaded while we wait on them
                if (SilverDispatcher.IsOnUIThread)
                {
                    // Runs this method again on a worker thread, where the else branch does the
                    // blocking walk.
                    SilverDispatcher.StartThread(this.SelectNode, folderId);
                }
                else
                {
                    // first try to find the node in the currently loaded nodes
                    SilverNode node = null;
                    SilverDispatcher.Send(() =>
                    {
                        // Fast path: the folder is already loaded somewhere in the tree, so no
                        // expanding is needed.
                        node = this.FindNode(x => (x is NavigationNodeModel) && ((NavigationNodeModel)x).FolderId == folderId);
                    });

                    if (node != null)
                    {
                        SilverDispatcher.Send(x =>
                        {
                            this.SelectedNode = x;
                        }, node);
                    }
                    else
                    {
                        // find the list of folders to traverse
                        String rootFolderId = this.RootFolderId;
                        // A null result or a missing parent list means the path is unknown, so
                        // nothing is selected.
                        DecisionsFramework.ServiceLayer.Services.Folder.FolderViewData selectedData = LocalServicesHelper.CachingService.GetFolderViewData(folderId);
                        if (selectedData == null || selectedData.Parents == null)
                            return;

                        // Parents are reversed so the walk goes from the top down. For example,
                        // parents [C, B, root] become [root, B, C]. With the root dropped and the
                        // target D added, the walk is B, C, D.
                        String[] selectedParentIds = selectedData.Parents.Select(p => p.FolderId).Reverse().ToArray();
                        // remove anything above the root
                        if (selectedParentIds.Contains(rootFolderId))
                            selectedParentIds = selectedParentIds.SkipWhile(f => f != rootFolderId).ToArray();
                        // and remove the root so we can traverse it seperately (becuase it doesn't have a normal node that we need to traverse)
                        if (selectedParentIds.Length > 0 && selectedParentIds[0] == rootFolderId)
                            selectedParentIds = selectedParentIds.Skip(1).ToArray();

                        // append in the selected folder so we can traverse that as well
                        selectedParentIds = selectedParentIds.Concat(new string[] {folderId}).ToArray();
                        
                        // find the top level node
                        NavigationTreeModel n = this.RootModelNode.Children as NavigationTreeModel;

                        // expand each node, one at a time
                        SilverNode tempSilverNode = null;
                        // Each step must find its folder among the children of the previous one.
                        // The first folder that is missing ends the walk with nothing selected.
                        for (int index = 0; index < selectedParentIds.Length; index++)
                        {
                            if (n == null)
                                return;

                            // initialize the nodes
                            if (!n.IsInitialized)
                                n.Initialize();
                            // Polls every 100 ms with no timeout. If a node never finishes
                            // initializing, this worker thread waits forever.
                            while(!n.IsInitialized)
                            {
                                System.Threading.Thread.Sleep(100);
                            }

                            // get each node we need to expand from teh current folder id
                            NavigationNodeModel nn = n.Nodes.OfType<NavigationNodeModel>().FirstOrDefault(x => x.FolderId == selectedParentIds[index]);
                            // if this doesn't exist dead end
                            if (nn == null)
                                return;

                            // get the actual node
                            tempSilverNode = null;
                            // The view node is looked up on the UI thread because the tree's
                            // visual nodes belong to it.
                            SilverDispatcher.Send(x =>
                            {
                                tempSilverNode = this.FindNode(m => m is NavigationNodeModel && ((NavigationNodeModel)m).FolderId == x);
                            }, nn.FolderId);

                            // again dead end since its not found
                            if (tempSilverNode == null)
                                return;

                            // expand the node
                            SilverDispatcher.Send(() =>
                            {
                                tempSilverNode.Expanded = true;
                            });

                            // move onto the next one
                            n = nn.Children as NavigationTreeModel;
                        }

                        // Only the last node reached, which is the target folder itself, is
                        // selected and scrolled into view.
                        if (tempSilverNode != null)
                            SilverDispatcher.Send(x =>
                            {
                                this.SelectedNode = x;
                                if (x != null)
                                    this.ScrollNodeIntoView(x);
                            }, tempSilverNode);
                    }
                }
            }
        }
    }
}
