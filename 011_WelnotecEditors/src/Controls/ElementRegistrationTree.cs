/*
 * A tree control whose root node is read and set as a typed folder model through the base root
 * property.
 */
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Controls;

public sealed class ElementRegistrationTree : SilverTree
{
    public ElementRegistrationTree()
    {
    }
    internal ElementRegistrationFolderNodeModel Model
    {
        get
        {
            // A root of another type makes this cast throw InvalidCastException; a null root
            // returns null.
            return (ElementRegistrationFolderNodeModel)base.RootModelNode;
        }
        set
        {
            base.RootModelNode = value;
        }
    }
}
