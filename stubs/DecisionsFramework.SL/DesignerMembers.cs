// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): members the designers of part 010
// (Common, DatabaseIntegration, Text) read on the framework's data classes and services.
using System;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementRegistration
    {
        /// <summary>Whether the element has its configuration stored yet (false for a newly created one).</summary>
        public bool HasConfiguratonData { get; set; }
        public DateTime CreatedOnDate { get; set; }
    }

    public partial interface IConfigurationStorageServiceContract
    {
        ElementRegistration[] FindConfigurationsByBehaviour(AbstractUserContext userContext, string behaviourTypeName);
    }

    public partial class ConfigurationStorageServiceClient
    {
        public ElementRegistration[] FindConfigurationsByBehaviour(AbstractUserContext userContext, string behaviourTypeName)
        {
            return Invoke("FindConfigurationsByBehaviour", s => s.FindConfigurationsByBehaviour(userContext, behaviourTypeName));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Document
{
    public partial class Document
    {
        public DateTime CreatedOnDate { get; set; }
    }
}

namespace DecisionsFramework.Design
{
    public partial class DesignerSettings
    {
        /// <summary>Saving a designer element asks for a comment when set.</summary>
        public bool RequireCommentOnSave { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Mapping
{
    public partial class DataDescription
    {
        /// <summary>Whether some data below this one may be written (mapped back to its source).</summary>
        public bool HasWritableSubElements { get; set; }
    }
}

namespace DecisionsFramework
{
    public static class ContextProviderValidationExtenders
    {
        /// <summary>The issues of the whole context (from its root).</summary>
        public static ValidationIssue[] GetInvalidReasons(this DecisionsFramework.Design.Properties.IContextProvider provider)
        {
            return provider.GetInvalidReasons(new string[0]);
        }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial class FlowCompletedInstruction
    {
        /// <summary>Name of the end step (outcome) the flow finished on, e.g. "Done" or "Cancel".</summary>
        public string ResultName { get; set; }
    }
}
