/*
 * Describes one tree node: its label, image, parent link and child tree, and whether it can be
 * selected. Node and leaf styles are given either directly or as theme keys, along with an icon
 * style key. ParentNode is the only settable member.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeModel
    {
        String Label { get; }
        String ImageURI { get; }
        ISilverNodeModel ParentNode { get; set; }
        ISilverTreeModel Children { get; }

        bool IsSelectable { get; }
        Style Style { get; }
        Style LeafStyle { get; }

        string StyleThemeKey { get; }
        string LeafStyleThemeKey { get; }

        string NodeIconStyleKey { get; }
    }
}
