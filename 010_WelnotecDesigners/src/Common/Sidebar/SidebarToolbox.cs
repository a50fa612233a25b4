/*
 * Builds the toolbox panel lazily. The first GetView call creates a two-row Grid, with an optional
 * search TextBox above a SilverTree, and later calls return that same Grid. ToolboxTree and
 * Initialize both call GetView first, so the tree exists whichever is used first. Initialize sets
 * the tree's root from the given function, and typing in the search box replaces the root with the
 * owner's search result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Sidebar
{
    /// <summary>
    /// The toolbox panel: the designer's toolbox tree (with a search box when the designer allows
    /// searching). The designer hooks the tree's drag events (DesignerContext.InitializeModels).
    /// </summary>
    public sealed class SidebarToolbox : SidebarItem, IToolboxTreeProvider
    {
        internal const string SidebarToolboxName = "TOOLBOX";

        private readonly DesignerContext owner;
        private Func<ISilverNodeModel> rootModelFunc;
        private Grid view;
        private SilverTree tree;
        private TextBox search;

        public SidebarToolbox(DesignerContext owner)
            : base(SidebarToolboxName)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            this.owner = owner;
        }

        public SilverTree ToolboxTree
        {
            get
            {
                GetView();
                return tree;
            }
        }

        public void Initialize(Func<ISilverNodeModel> rootModelFunc)
        {
            this.rootModelFunc = rootModelFunc;
            GetView();
            // A null function clears the tree's root instead of throwing.
            tree.RootModelNode = rootModelFunc == null ? null : rootModelFunc();
        }

        public override FrameworkElement GetView()
        {
            if (view != null)
                return view;

            view = new Grid();
            view.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Row 0 sizes to the search box and has no height when search is off. Row 1 gives the
            // tree the remaining space.
            view.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            if (owner.ToolboxSearchEnabled)
            {
                search = new TextBox { Margin = new Thickness(2) };
                // The handler reads tree only when the text changes, and by then the tree below
                // has been created. Each keystroke asks the owner for a whole new root.
                search.TextChanged += (s, e) => tree.RootModelNode = owner.SearchToolbox(search.Text);
                view.Children.Add(search);
            }

            tree = new SilverTree();
            Grid.SetRow(tree, 1);
            view.Children.Add(tree);
            return view;
        }
    }
}
