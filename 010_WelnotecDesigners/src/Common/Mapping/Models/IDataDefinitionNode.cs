/*
 * A linkable mapping node that also exposes its data path and data description.
 */
using System.Windows;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping.Models
{
    public interface IDataDefinitionNode : ISilverLinkableNode
    {
        string DataPath { get; }
        DataDescription Data { get; }
    }
}
