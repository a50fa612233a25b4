/*
 * A mapping target node with its UI anchor, its data description and its parent node.
 */
using DecisionsFramework.Design.Flow.Mapping;
using System.Windows;
namespace Welnotec.Designers.Common.Mapping
{
    public interface IMappingToNode
    {
        UIElement Anchor { get; }

        DataDescription Data { get; }

        IMappingToNode ParentNode { get;  }

    }
}
