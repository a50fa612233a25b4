using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.Toolbox
{
    /// <summary>
    /// Helpers the toolbox models use when they hand out their child nodes.
    /// </summary>
    internal static class ToolboxNodeExtensions
    {
        /// <summary>
        /// Attaches every node to the given parent and returns the same nodes.
        /// </summary>
        public static IEnumerable<ISilverNodeModel> SetParentNode(this IEnumerable<ISilverNodeModel> nodes, ISilverNodeModel parent)
        {
            List<ISilverNodeModel> list = (nodes ?? new ISilverNodeModel[0]).Where(n => n != null).ToList();
            foreach (ISilverNodeModel node in list)
                node.ParentNode = parent;
            return list;
        }

        /// <summary>
        /// The nodes the filter accepts; all nodes when there is no filter.
        /// </summary>
        public static ISilverNodeModel[] Filter(this IEnumerable<ISilverNodeModel> nodes, Func<ISilverNodeModel, bool> filter)
        {
            return (nodes ?? new ISilverNodeModel[0]).Where(n => filter == null || filter(n)).ToArray();
        }
    }
}
