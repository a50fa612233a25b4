/*
 * Callbacks a mapping view exposes so category nodes can register and report changes and new data
 * nodes can be announced. It also exposes the flow's session and component ids.
 */
using Welnotec.Designers.Common.Mapping.Models;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Common.Mapping
{
    public interface IMappingView
    {
        string FlowSessionId { get; }
        string FlowComponentId { get; }
        void RegisterCategoryNode(MappingCategoryNode node);
        void CategoryNodeChanged(MappingCategoryNode node, bool isLinkable, string dataPath, bool initialLoad);
        void DataNodeAdded(IDataDefinitionNode node);
    }
}
