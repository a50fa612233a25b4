/*
 * A tree level is an array of node models, and its event delegate passes the model together with
 * the event arguments.
 */
using NorbeTix.UI.Core;

namespace NorbeTix.UI.Tree
{
    public delegate void SilverTreeModelEventHandler(ISilverTreeModel sender, SilverTreeModelEventArgs args);

    public interface ISilverTreeModel 
    {

        ISilverNodeModel[] Nodes
        {
            get;
        }

    }
}
