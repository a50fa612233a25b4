/*
 * Link state of a mapping node: linked, target, linked-children and write-only temporary-link
 * flags, plus information text and the UI element that links attach to.
 */
using NorbeTix.UI.Tree;
using System.Windows;

namespace Welnotec.Designers.Common.Mapping.Models
{
    public interface ISilverLinkableNode
    {
        bool IsLinked { get; set; }
        bool IsTarget { get; set; }
        bool HasLinkedChildren { get; set; }
        bool IsTemporaryLinked { set; }
        string Information { get; }
        UIElement LinkTarget { get; }
    }
}
