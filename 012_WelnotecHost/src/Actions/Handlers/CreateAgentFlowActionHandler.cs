/*
 * Registers a handler that creates an agent flow element through the shared base class. Once the
 * element exists, the handler opens the flow designer on the new element and tells it the element
 * was just created.
 */
using System.Collections.Generic;
using NorbeTix.UI.Actions;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;


namespace Welnotec.Host.Actions.Handlers
{
    public sealed class CreateAgentFlowActionHandler : BaseCreateElementRegistrationActionHandler<CreateAgentFlowAction>
    {
        public CreateAgentFlowActionHandler() :
            base(ElementType.AgentFlow, "")
        {
        }

        /// <summary>
        /// Opens the flow designer for elementId with a one-entry argument map, "wasCreated" set to
        /// "yes".
        /// </summary>
        protected override void OnCreated(string elementId, string folderId)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("wasCreated", "yes");
            ShowDesignersHelper.ShowFlowDesigner(elementId, args);
        }
    }
}
