using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;

namespace Welnotec.Components
{
    /// <summary>
    /// The outputs of a list component (ListBase): the selection goes out under one data name on
    /// each path chosen for it. On a required path it can't be empty; on an optional one it can.
    /// </summary>
    public static class ListOutputs
    {
        public static OutcomeScenarioData[] GetOutcomeScenarios(DecisionsType type, string dataName, bool isList, string[] requiredOn, string[] optionalOn)
        {
            if (type == null || string.IsNullOrWhiteSpace(dataName))
                return new OutcomeScenarioData[0];
            var required = requiredOn ?? new string[0];
            var optional = (optionalOn ?? new string[0]).Except(required);
            return required.Select(path => new OutcomeScenarioData(path, new[] { new DataDescription(type, dataName, isList, false, false) }))
                .Concat(optional.Select(path => new OutcomeScenarioData(path, new[] { new DataDescription(type, dataName, isList, true, true) })))
                .ToArray();
        }
    }
}
