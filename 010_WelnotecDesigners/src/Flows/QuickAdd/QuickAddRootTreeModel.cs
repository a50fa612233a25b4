/*
 * Builds the quick-add step picker's tree by wrapping a toolbox category node and re-exposing
 * chosen children under fixed groupings selected by the node type. The constructor reads the
 * context once and wraps either the given node or a new "All Steps [Catalog]" category, taking
 * that node's Children as the wrapped tree. Root and Integrations models wait for the wrapped
 * tree's Initialized event, which their Initialize call triggers, before building Nodes. Other
 * types build Nodes in the constructor and again on a background thread when Initialize is called.
 * Nodes stays null until a build has run.
 */
namespace Welnotec.Designers.Flows.QuickAdd {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using NorbeTix.UI.Tree;
    using DecisionsFramework.SL;
    using DecisionsFramework.Utilities;
    using Welnotec.Designers.Flows.Toolbox;

    public class QuickAddRootTreeModel : ISilverTreeAsyncModel, IDisposable {

        /// <summary>
        /// Called in the constructor and on every build, so each build reads the current context;
        /// it is also handed on to each child QuickAddNodeModel.
        /// </summary>
        private Func<FlowQuickAddContext> contextGetter;
        /// <summary>
        /// Selects the branch InitializeNodes takes, and whether building waits for the wrapped
        /// tree's events.
        /// </summary>
        private QuickAddNodeModelType nodeType;

        //---
        private ISilverNodeModel wrappedNode = null;
        private ISilverTreeAsyncModel wrappedTree = null;
        private ISilverNodeModel[] nodes = null;

        //---

        public QuickAddRootTreeModel(Func<FlowQuickAddContext> contextGetter, ISilverNodeModel wrappedNode = null, QuickAddNodeModelType type = QuickAddNodeModelType.Root) {
            if (contextGetter == null) throw new ArgumentNullException("contextGetter");

            this.contextGetter = contextGetter;
            this.nodeType = type;

            var context = contextGetter();
            // Without a caller-supplied node, the wrapped node is a category with an empty path
            // and favorites hidden.
            this.wrappedNode = wrappedNode ?? new FlowToolboxCategoryNodeModel(new string[] { }, context.FlowSessionId, "All Steps [Catalog]", false);
            // The `as` cast yields null when the children are not an async tree model; then no
            // build runs, Nodes stays null and IsInitialized reports true.
            this.wrappedTree = this.wrappedNode.Children as ISilverTreeAsyncModel;

            // Root and Integrations subscribe, so their build runs only after the wrapped tree has
            // loaded its children.
            if ((type == QuickAddNodeModelType.Integrations || type == QuickAddNodeModelType.Root) && wrappedTree != null) {
                wrappedTree.Initialized += OnWrapedTreeInitialized;
                wrappedTree.InitializeError += OnWrapedTreeInitializeError;
            } else if (wrappedTree != null) {
                // Other types build right away, so their label lookups see only the children
                // already present; null children count as none.
                InitializeNodes();
            }
        }

        //---

        private void OnWrapedTreeInitialized(object sender, EventArgs e) {
            // Nodes is rebuilt before Initialized is raised, so handlers already find the new
            // array.
            InitializeNodes();

            if (Initialized != null) Initialized(this, EventArgs.Empty);
        }

        private void OnWrapedTreeInitializeError(object sender, SilverTreeAsyncModelErrorArgs e) {
            // The same error arguments are passed on, but with this model as the sender.
            if (InitializeError != null) InitializeError(this, e);
        }

        //---

        public void Initialize() {
            // Completion for these types arrives through OnWrapedTreeInitialized, which builds
            // Nodes and raises Initialized.
            if (nodeType == QuickAddNodeModelType.Root || nodeType == QuickAddNodeModelType.Integrations) {
                wrappedTree.Initialize();
            } else if (wrappedTree != null) {
                // The rebuild and the Initialized event run on a thread started through
                // SilverDispatcher, so handlers may run away from the caller's thread.
                SilverDispatcher.StartSafeThread(() => {
                    InitializeNodes();

                    if (Initialized != null) Initialized(this, EventArgs.Empty);
                });
            }
        }

        //---

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized {
            // This reflects the wrapped tree's state rather than whether Nodes has been built.
            get { return this.wrappedTree == null || this.wrappedTree.IsInitialized; }
        }

        public ISilverNodeModel[] Nodes {
            get { return nodes; }
        }

        /// <summary>
        /// The wrapped node is disposed even when the caller supplied it, so this model owns it;
        /// the handlers are detached so the wrapped tree no longer calls back.
        /// </summary>
        public void Dispose() {
            if (wrappedNode != null) {
                if (wrappedNode is IDisposable) ((IDisposable)wrappedNode).Dispose();
                wrappedNode = null;
            }

            if (wrappedTree != null) {
                wrappedTree.Initialized -= OnWrapedTreeInitialized;
                wrappedTree.InitializeError -= OnWrapedTreeInitializeError;
            }

            contextGetter = null;
        }

        // --

        private void InitializeNodes() {
            // A fresh local list is filled and the field is swapped only at the end, so readers of
            // Nodes never see a half-built list.
            var nodes = new List<ISilverNodeModel>();

            //---

            var context = contextGetter();
            // A null child array is treated as empty, so every label lookup below simply finds
            // nothing.
            var children = wrappedTree.Nodes ?? new ISilverNodeModel[] { };

            // Root order is favorites, recents, the data node, the whole catalog, the
            // registrations group, integrations when an "Integration" child exists, and existing
            // components when a designer is present: at most seven entries.
            if (nodeType == QuickAddNodeModelType.Root) {
                {
                    // Favorites and recents appear only when the wrapped tree is a
                    // FlowToolboxCategoryTreeModel and provides them.
                    var tree = wrappedTree as FlowToolboxCategoryTreeModel;
                    if (tree != null) {
                        if (tree.FavoritesNode != null) {
                            nodes.Add(tree.FavoritesNode);
                        }

                        if (tree.RecentsNode != null) {
                            nodes.Add(tree.RecentsNode);
                        }
                    }
                }

                //---

                nodes.Add(new QuickAddDataNodeModel(context.FlowSessionId, context.FromStepId, context.FromStepPath, null, null, QuickAddDataNodeType.Root));
                nodes.Add(wrappedNode);
                // The registrations group wraps the same catalog node, so its label lookups run
                // over the same children.
                nodes.Add(new QuickAddNodeModel(contextGetter, wrappedNode, QuickAddNodeModelType.Registrations, "Flows, Rules, Forms and Reports"));

                //---

                {
                    // Labels must match exactly; the first match wins.
                    var node = children.FirstOrDefault(n => n.Label == "Integration");
                    if (node != null) {
                        // The matched "Integration" node becomes the wrapped node of the child
                        // model, so its children are what that model loads.
                        nodes.Add(new QuickAddNodeModel(contextGetter, node, QuickAddNodeModelType.Integrations, "Integrations"));
                    }
                }

                if (context.Designer != null) {
                    nodes.Add(new QuickAddExistingComponentsNode(context.Designer, context.FromStepId));
                }
            } else if (nodeType == QuickAddNodeModelType.Registrations) {
                {
                    // Up to four catalog children are picked in this fixed order and missing ones
                    // are skipped; the Reports entry is always added afterwards.
                    var node = children.FirstOrDefault(n => n.Label == "Forms [Interaction]");
                    if (node != null) nodes.Add(node);
                }

                {
                    var node = children.FirstOrDefault(n => n.Label == "Forms [End]");
                    if (node != null) nodes.Add(node);
                }

                {
                    var node = children.FirstOrDefault(n => n.Label == "Flows");
                    if (node != null) nodes.Add(node);
                }

                {
                    var node = children.FirstOrDefault(n => n.Label == "Rules");
                    if (node != null) nodes.Add(node);
                }

                // Reports is a separate category at the path Integration/Reporting, with favorites
                // shown.
                nodes.Add(new FlowToolboxCategoryNodeModel(new string[] { "Integration", "Reporting" }, context.FlowSessionId, "Reports", true));
            } else if (nodeType == QuickAddNodeModelType.Integrations) {
                // Both entries are always added; My Integrations reuses this model's wrapped node,
                // so its lookups search the same children.
                nodes.Add(new QuickAddNodeModel(contextGetter, wrappedNode, QuickAddNodeModelType.MyIntegrations, "My Integrations"));
                nodes.Add(new FlowToolboxCategoryNodeModel(new string[] { "Integration" }, context.FlowSessionId, "All Integrations", true));
            } else if (nodeType == QuickAddNodeModelType.MyIntegrations) {
                {
                    // At most four entries, any missing label is skipped, and the list may end up
                    // empty.
                    var node = children.FirstOrDefault(n => n.Label == "Database");
                    if (node != null) nodes.Add(node);
                }

                //---

                {
                    var node = children.FirstOrDefault(n => n.Label == "REST Services");
                    if (node != null) nodes.Add(node);
                }

                //---

                {
                    var node = children.FirstOrDefault(n => n.Label == "Web Services");
                    if (node != null) nodes.Add(node);
                }

                //---

                {
                    var node = children.FirstOrDefault(n => n.Label == "WCF Services");
                    if (node != null) nodes.Add(node);
                }
            }

            //---

            this.nodes = nodes.ToArray();
        }
    }
}
