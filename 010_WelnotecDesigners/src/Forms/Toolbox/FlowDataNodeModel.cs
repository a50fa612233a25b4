using System;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Forms.Toolbox
{
    /// <summary>
    /// Tree node for the data of the flow step that shows the form (the root "Flow Data" node), or
    /// for one element of it; its children come from its own FlowDataTreeModel.
    /// </summary>
    public sealed class FlowDataNodeModel : SilverNodeModelBase<FlowDataTreeModel>
    {
        public FlowDataNodeModel(SilverFormSurfaceBase surface, string flowSessionId, string flowStepId, Func<ISilverNodeModel, bool> filter)
            : base(new FlowDataTreeModel(surface, flowSessionId, flowStepId, null, null, filter))
        {
            this.Label = "Flow Data";
            this.Model.ParentNode = this;
        }

        public FlowDataNodeModel(SilverFormSurfaceBase surface, string flowSessionId, string flowStepId, string path, DataDescription data, Func<ISilverNodeModel, bool> filter)
            : base(new FlowDataTreeModel(surface, flowSessionId, flowStepId, path, data, filter))
        {
            this.Label = data.DisplayName ?? data.Name;
            this.Model.ParentNode = this;
            this.Data = data;
        }

        public DataDescription Data { get; private set; }
    }
}
