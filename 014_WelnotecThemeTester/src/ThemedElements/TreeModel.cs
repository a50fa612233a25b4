using System.Collections.Generic;
using NorbeTix.UI.Tree;

namespace Welnotec.ThemeTester.ThemedElements
{
    /// <summary>
    /// The list of child nodes of a ClassicTreeNodeModel, in the order they were added.
    /// </summary>
    public class TreeModel : ISilverTreeModel
    {
        private readonly List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();

        public ISilverNodeModel[] Nodes
        {
            get { return this.nodes.ToArray(); }
        }

        public void AddNode(ISilverNodeModel node)
        {
            this.nodes.Add(node);
        }
    }
}
