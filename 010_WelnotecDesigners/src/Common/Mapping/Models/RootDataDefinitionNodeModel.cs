using System;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Common.Mapping.Models
{
    /// <summary>
    /// Root of a data tree on the mapping screen: the data of the mapped step of the given kind
    /// (inputs, outputs, readable or writable data), labelled with the step's name.
    /// </summary>
    public sealed class RootDataDefinitionNodeModel : SilverNodeModelBase<DataDefinitionTreeModel>, IDisposable
    {
        public RootDataDefinitionNodeModel(IMappingContext context, DataDescriptionType descriptionType)
            : base(new DataDefinitionTreeModel(context, null, descriptionType))
        {
            this.Label = context.InitialStepName;
        }

        public void Dispose()
        {
            this.Model.Dispose();
        }
    }
}
