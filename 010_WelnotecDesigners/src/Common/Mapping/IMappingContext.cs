/*
 * Describes a mapping session: its initial and current step, per-step input and output mapping
 * contexts, and data descriptions looked up by step, path and description type. CurrentStepId is
 * the only settable member.
 */
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.Data;

namespace Welnotec.Designers.Common.Mapping
{
    public interface IMappingContext
    {
        string SessionId { get; }
        string InitialStepId { get; }
        string InitialStepName { get; }
        string CurrentStepId { get; set; }
        string CurrentStepName { get; }

        string GetInputMappingContext(string stepId);
        
        bool HasOutputMappings { get; }
        string GetOutputMappingContext(string stepId);

        DataDescription[] GetDataDescriptions(string stepId, string path, DataDescriptionType dataType);
    }
}
