/*
 * Chooses a node model from a context node's runtime type. Property nodes become
 * MappingPropertyNode. Category nodes become MappingCategoryNode or CategoryNode, depending on a
 * check against the provider and path. Any other type throws ArgumentException.
 */
using System;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping.Models
{
	internal static class MappingCategoryFactory
	{
        internal static ISilverNodeModel CreateNode(
            ISilverNodeModel parent,
            IContextProvider provider,
            string[] path,
            ContextNode node,
            bool isOutputTree)
        {
            if (node == null) throw new ArgumentNullException("node");
            if (node is ContextPropertyNode)
            {
                return new MappingPropertyNode(parent, provider, new PropertyNodeInformation(path, (ContextPropertyNode)node));
            }
            else if (node is ContextCategoryNode)
            {
                // isOutputTree passes to both category kinds but not to property nodes.
                if (MappingCategoryNode.IsMappingCategory(provider, path))
                    return new MappingCategoryNode(parent, provider, path, node.Name, node.Index, isOutputTree);
                else
                    return new CategoryNode(parent, (ContextCategoryNode)node, provider, path, isOutputTree);
            }
            else throw new ArgumentException("Unknown context node type.", "node");
        }
	}
}
