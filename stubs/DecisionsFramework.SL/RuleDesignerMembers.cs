// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): members of framework types
// that the rule designer (part 010, folder Rules) reads. Data classes only hold their values; the service
// operation reaches the implementation registered with ServiceClientFactory (no server here).
using System;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design
{
    /// <summary>How the verb tree of a rule step shows the categories of the steps.</summary>
    public enum RuleTreeCategoryDisplayType { Prepend, Group }

    public partial class DesignerSettings
    {
        public bool ShowTypesInRuleTree { get; set; }
        public bool UseCategoriesInRuleTree { get; set; }
        public RuleTreeCategoryDisplayType RuleCategoryDisplayType { get; set; }
        public bool ShowDuplicatesRules { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Mapping
{
    public partial class DataDescription
    {
        /// <summary>Whether a designer may pick this data (as a rule step's anchor).</summary>
        public bool DesignerSelectable { get; set; }
    }

    public partial class DecisionsType
    {
        private string name;

        /// <summary>The type's name; a .NET type's own name unless one is set.</summary>
        public string Name
        {
            get { return name ?? (GetNativeType() == null ? null : GetNativeType().Name); }
            set { name = value; }
        }
    }
}

namespace DecisionsFramework.Design.InputData
{
    public partial interface IInputDataServiceContract
    {
        void AddEditedRuleInputData(AbstractUserContext userContext, string ruleId, string name, string editingContextId);
    }

    public partial class InputDataServiceClient
    {
        public void AddEditedRuleInputData(AbstractUserContext userContext, string ruleId, string name, string editingContextId)
        {
            Invoke("AddEditedRuleInputData", s => s.AddEditedRuleInputData(userContext, ruleId, name, editingContextId));
        }
    }
}

namespace DecisionsFramework
{
    public static partial class StringUtils
    {
        /// <summary>
        /// A name longer than maxLength is cut to its first startLength and last endLength characters
        /// joined by "..."; a shorter name is returned as it is.
        /// </summary>
        public static string CreateShortVariableName(string name, int maxLength, int startLength, int endLength)
        {
            if (name == null || name.Length <= maxLength)
                return name;
            return name.Substring(0, Math.Min(startLength, name.Length)) + "..." + name.Substring(Math.Max(0, name.Length - endLength));
        }
    }
}
