/*
 * Represents the "Charts" entry of a report toolbox tree, whose children come from a
 * ChartCategoryModel built for the given report context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.SL;

using NorbeTix.UI.Controls.Timber;

namespace Welnotec.Designers.Reports.ToolBox
{
    public class ChartCategoryNode : SilverNodeModelBase<ChartCategoryModel>, ISilverUINodeModel, Welnotec.Designers.Reports.Controls.IExpandable
    {
        private SilverNode uiNode;
        private bool categoryNode = false;
        /// <summary>
        /// This constructor always marks the node as a category, while the other constructor lets
        /// the caller choose.
        /// </summary>
        public ChartCategoryNode(string reportContextId) : base(new ChartCategoryModel(reportContextId))
        {
            Label = "Charts";
            IsCategoryNode = true;
            // Applies the icon style through SilverDispatcher.Send, so a node built on a
            // background thread still gets its style on the dispatcher.
            SilverDispatcher.Send(UpdateNodeIconStyle);
        }

        public ChartCategoryNode(string reportContextId, bool isCategoryNode) : base(new ChartCategoryModel(reportContextId))
        {
            Label = "Charts";
            IsCategoryNode = isCategoryNode;
            SilverDispatcher.Send(UpdateNodeIconStyle);
        }
        
        public bool IsCategoryNode
        {
            get 
            { 
                return this.categoryNode; 
            }
            set 
            { 
                this.categoryNode = value; 
            }
        }

        /// <summary>
        /// Keeps the view only when it is a SilverNode. Any other element, or null, clears it, and
        /// Expand then does nothing.
        /// </summary>
        public void SetView(UIElement element)
        {
            this.uiNode = element as SilverNode;
        }

        public void Expand()
        {
            if (uiNode != null)
            {
                uiNode.Expanded = true;
            }
        }
        
        private void UpdateNodeIconStyle()
        {
            NodeIconStyle = ThemeManager.Instance.GetStyle("Icons.InactiveChart");
        }
    }
}
