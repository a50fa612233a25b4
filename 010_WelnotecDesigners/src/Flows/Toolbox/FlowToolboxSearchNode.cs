/*
 * Wraps a toolbox search model in a tree node labelled Search Results.
 */
using System;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Designers.Flows.Toolbox
{
    public sealed class FlowToolboxSearchNode : SilverNodeModelBase<FlowToolboxSearchModel>, IDisposable
    {
        public FlowToolboxSearchNode(string flowSessionId, string searchString)
            : base(new FlowToolboxSearchModel(flowSessionId, searchString))
        {
            this.Label = "Search Results";
        }

        /// <summary>
        /// Forwarding disposal lets the model unregister its favorites bus listeners.
        /// </summary>
        public void Dispose()
        {
            this.Model.Dispose();
        }
    }
}
