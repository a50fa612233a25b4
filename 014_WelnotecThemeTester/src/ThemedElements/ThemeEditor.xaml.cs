/*
 * Builds three sample brushes, groups them by Category and then Control into a Root, category and
 * control node tree, and gives it to brushesTree. When a control node is selected, the brushes
 * whose Control equals that node's label are bound to the properties list. The brush list is built
 * once and shared by the tree builder and the selection handler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.Timber;
using DecisionsFramework.ServiceLayer.Services.Theme;
using Welnotec.ThemeTester.ThemedElements;

namespace Welnotec.ThemeTester.ThemedElements
{
    public partial class ThemeEditor : UserControl
    {
        #region Fields

        /// <summary>
        /// Built only in FillTreeBrushes and later read by the selection handler.
        /// </summary>
        private List<EditorThemeBrush> themeBrushes;

        #endregion

        #region Constructors and Destructors

        public ThemeEditor()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, which creates brushesTree.
            this.FillTreeBrushes();
        }

        #endregion

        #region Methods

        private void FillTreeBrushes()
        {
            this.themeBrushes = new List<EditorThemeBrush>
                {
                                new EditorThemeBrush
                                    {
                                        Category = "Common", Control = "Button", Property = "Text"
                                    }, 
                                new EditorThemeBrush
                                    {
                                        Category = "Designer", Control = "Toolbar", Property = "ActionText"
                                    }, 
                                new EditorThemeBrush
                                    {
                                        Category = "Designer", Control = "Toolbar", Property = "NotificationText"
                                    }
                            };
            var rootTreeNodeModel = new FolderTreeNodeModel("Root");
            // Gives one group per category whose items are control groups; for the sample data
            // Common holds [Button] and Designer holds [Toolbar], so the two Toolbar brushes make
            // a single node.
            var brushesByCategory =
                this.themeBrushes.GroupBy(brush => brush.Category)
                    .SelectMany(level1 => level1.GroupBy(brush => brush.Control), (level1, level2) => new { level1, level2 })
                    .GroupBy(g => g.level1.Key, r => r.level2);

            foreach (var level1 in brushesByCategory)
            {
                var categoryNode = new CategoryTreeNodeModel(level1.Key);

                foreach (var level2 in level1)
                {
                    var controlNode = new ControlTreeNodeModel(level2.Key);

                    categoryNode.AddChildren(controlNode);
                }

                rootTreeNodeModel.AddChildren(categoryNode);
            }

            this.brushesTree.RootModelNode = rootTreeNodeModel;
        }

        private void brushesTree_SelectedNodeChanged(
            object sender, SilverTreeNodeEventArgs args)
        {
            // Category and root nodes leave the properties list as it was.
            if (args.NodeModel is CategoryTreeNodeModel)
            {
            }
            else if (args.NodeModel is ControlTreeNodeModel)
            {
                var themesObject =
                    this.themeBrushes.Where(item => item.Control == args.NodeModel.Label);

                this.ShowThemeBrushEditor(themesObject);
            }
        }

        private void ShowThemeBrushEditor(
            IEnumerable<EditorThemeBrush> items)
        {
            if (items == null)
            {
                return;

            }

            // The deferred Where query is bound directly, so it runs over themeBrushes when the
            // list reads its items.
            this.properties.ItemsSource = items;
        }

        #endregion
    }
}
