/*
 * Describes an open rule in a designer, with the base type fixed to Rule and an empty subtype, and
 * adds a rule session id. Only CurrentRuleStepId, which starts empty, can change after
 * construction.
 */
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Utilities.Data;

namespace NorbeTix.UI.Contexts
{
    public sealed class RuleDesignerInformation : DesignerInformation, ICloneableData
    {
        public string RuleSessionId { get; private set; }

        public string CurrentRuleStepId { get; set; }


        public RuleDesignerInformation(string name, string elementRegistrationId, string folderId, string ruleSessionId) : base(name, elementRegistrationId, folderId, ElementType.Rule, System.String.Empty)
        {
            RuleSessionId = ruleSessionId;
            CurrentRuleStepId = System.String.Empty;
        }

        /// <summary>
        /// Keeps another instance's identity and session but replaces its current step id.
        /// </summary>
        public RuleDesignerInformation(RuleDesignerInformation info, string currentStepId) : this(info.Name, info.ElementRegistrationId, info.FolderId, info.RuleSessionId)
        {
            CurrentRuleStepId = currentStepId;
        }

        object ICloneableData.CloneData()
        {
            return CloneData();
        }
        
        /// <summary>
        /// Returns a new instance with the same values, the current step id included; the
        /// ICloneableData version returns this same copy.
        /// </summary>
        public RuleDesignerInformation CloneData()
        {
            return new RuleDesignerInformation(Name, ElementRegistrationId, FolderId, RuleSessionId)
            {
                CurrentRuleStepId = CurrentRuleStepId
            };
        }
    }
}
