/*
 * Keeps an ordered list of node models and hands out a fresh array copy through Nodes. The public
 * AddNode appends silently, while the internal add and remove methods also raise NodeAdded or
 * NodeRemoved with the node and its position.
 */
using System.Collections.Generic;
using NorbeTix.UI.Tree;

namespace Welnotec.Components.Page.ReportViewer
{
  public class ReportTreeModel : ISilverTreeDynamicModel
  {
    public ISilverNodeModel[] Nodes
    {
      get
      {
        return nodes.ToArray();
      }
    }

    public event SilverTreeModelEventHandler NodeAdded;
    public event SilverTreeModelEventHandler NodeRemoved;

    public void AddNode(ISilverNodeModel node)
    {
      nodes.Add(node);
    }

    internal void InternalAddNode(ISilverNodeModel node)
    {
      nodes.Add(node);

      if (NodeAdded != null)
        NodeAdded(this, new SilverTreeModelEventArgs(node, nodes.Count - 1));
    }

    internal void InternalRemoveNodeAt(int index)
    {
      // An out-of-range index, including any index on an empty list, is ignored and raises no
      // NodeRemoved event.
      if (index < 0 || index > (nodes.Count - 1))
        return;

      var node = nodes[index];
      nodes.RemoveAt(index);

      if (NodeRemoved != null)
        NodeRemoved(this, new SilverTreeModelEventArgs(node, index));
    }

    protected List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
  }
}
