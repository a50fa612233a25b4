/*
 * Gives access to a flow's components and links, either by id or filtered by component and
 * FlowComponentLinkDirection. It also lets callers hide and show adorners.
 */
using Welnotec.Designers.Flows.Adorners;
using DecisionsFramework.Design.Flow;

#pragma warning disable 67

namespace Welnotec.Designers.Flows
{
    public interface IFlowComponentHolder
    {
        FlowComponent[] GetComponents();
        FlowComponent GetComponentById(string componentId);
        FlowComponentLink[] GetComponentLinks();
        FlowComponentLink[] GetLinksForComponent(string componentId, FlowComponentLinkDirection direction);
        void HideAdorners();
        void ShowAdorners();
    }
}
