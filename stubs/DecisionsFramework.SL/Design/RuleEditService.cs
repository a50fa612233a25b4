// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// RuleEditService (the operations the rule designer calls on an open rule edit session), the data it
// exchanges (rule steps, actions, notifications) and its client, which reaches the implementation
// registered with ServiceClientFactory (no server here). Data classes only hold their values.
using System;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service.Edit;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design.Flow.Service
{
    /// <summary>What a rule step is. The root of a rule is an ALL group; All and Rule name the same values.</summary>
    public enum RuleStepType
    {
        AllGroup,
        AnyGroup,
        RuleStep,
        All = AllGroup,
        Rule = RuleStep
    }

    public enum RuleServiceNotificationType { Add, Update, Remove, UpdateRuleOrder }

    /// <summary>A step of a rule (a group or a single condition) as the designer shows it.</summary>
    public partial class RuleStepDisplayData
    {
        public string Id { get; set; }
        public string ParentGroupId { get; set; }
        public RuleStepType StepType { get; set; }
        public ValidationIssue[] ValidationIssues { get; set; }
        public bool HasAnchor { get; set; }
        public string AnchorInfo { get; set; }
        public bool HasVerb { get; set; }
        public string VerbInfo { get; set; }
        public bool HasValue { get; set; }
        public string ValueInfo { get; set; }
        public bool HasConverterFlow { get; set; }
        public bool IsIgnored { get; set; }
        public bool HasRuleResultInfo { get; set; }
        public bool CanSetRuleResultInfo { get; set; }
        public string RuleResultInfo { get; set; }
        public string RuleFalseResultInfo { get; set; }
        public bool HasActions { get; set; }
        public RuleActionDisplayData[] TrueActions { get; set; }
        public RuleActionDisplayData[] FalseActions { get; set; }
    }

    /// <summary>An action run when a rule is true or false.</summary>
    public partial class RuleActionDisplayData
    {
        public string RuleActionId { get; set; }
        public string DisplayName { get; set; }
        public bool HasFlow { get; set; }
        public ValidationIssue[] ValidationIssues { get; set; }
    }

    /// <summary>Sent on the rule designer's bus when a step of the edited rule changed on the server.</summary>
    public partial class RuleServiceStepNotification
    {
        public RuleServiceNotificationType NotificationType { get; set; }
        public string RuleStepId { get; set; }
        public string[] RuleStepIds { get; set; }
        public RuleStepDisplayData DisplayData { get; set; }
    }

    /// <summary>A rule found to be like the edited one.</summary>
    public partial class SimilarRule
    {
        public string RuleId { get; set; }
        public string DisplayName { get; set; }
    }

    public partial interface IRuleEditServiceContract
    {
        string OpenRuleForEditing(AbstractUserContext userContext, string ruleId);
        void CancelRuleEdit(AbstractUserContext userContext, string ruleSessionId);
        void SaveRuleWithPreview(AbstractUserContext userContext, string ruleSessionId, byte[] pdfPreview, byte[] imagePreview);
        SimilarRule[] FindDuplicatesRules(AbstractUserContext userContext, string ruleSessionId, string ruleId);
        RuleStepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, string ruleSessionId);
        void AddStep(AbstractUserContext userContext, string ruleSessionId, string parentGroupId);
        void AddAllGroupStep(AbstractUserContext userContext, string ruleSessionId, string parentGroupId);
        void AddAnyGroupStep(AbstractUserContext userContext, string ruleSessionId, string parentGroupId);
        void RemoveStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        void CopyRuleStep(AbstractUserContext userContext, string clientId, string ruleSessionId, string ruleStepId);
        bool PasteRuleStep(AbstractUserContext userContext, string clientId, string ruleSessionId, string targetId);
        bool CanPasteRuleStep(AbstractUserContext userContext, string clientId);
        void SetStepAnchorData(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string dataPath);
        void SetStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string[] nodePath, string stepId);
        void SetTruthTableAnchorData(AbstractUserContext userContext, string ruleSessionId, string[] ruleStepIds, string dataPath);
        void SetTruthTableStep(AbstractUserContext userContext, string ruleSessionId, string[] ruleStepIds, string[] nodePath, string stepId);
        void SetTruthTableStepDisabled(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, bool disabled);
        void AddTrueAction(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        void AddFalseAction(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        void RemoveAction(AbstractUserContext userContext, string ruleSessionId, string ruleActionId);
        void SetActionFlow(AbstractUserContext userContext, string ruleSessionId, string ruleActionId, string flowId);
        ObjectEditorInformation GetRuleStepEditors(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        string GetEditContextForRule(AbstractUserContext userContext, string ruleSessionId);
        string GetEditContextForRuleOutputs(AbstractUserContext userContext, string ruleSessionId);
        string GetEditContextForStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        string GetEditContextForAction(AbstractUserContext userContext, string ruleSessionId, string ruleActionId);
        string GetEditContextForTruthTableRow(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, bool includeResult);
        string GetEditContextForTruthTableRowResult(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        string GetAnchorMappingContextForStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        DataDescription[] GetDataDescriptions(AbstractUserContext userContext, string ruleSessionId);
        DataDescription[] GetSubDataDescriptions(AbstractUserContext userContext, string ruleSessionId, string dataPath);
        DataDescriptionsAndAnchor GetDataDescriptionsAndAnchor(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        DataDescriptionsAndAnchor GetSubDataDescriptionsAndAnchor(AbstractUserContext userContext, string ruleSessionId, string dataPath, string ruleStepId);
        DataPair[] SearchDataDescriptions(AbstractUserContext userContext, string ruleSessionId, string criteria);
        string[] GetToolboxCategories(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string[] nodePath);
        FlowStepToolboxInformation[] GetToolboxStepsInformation(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string[] nodePath);
        FlowStepToolboxInformation[] GetFlatToolboxStepsInformation(AbstractUserContext userContext, string ruleSessionId, string ruleStepId);
        FlowStepToolboxInformation[] SearchToolboxStepsInformation(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string searchString, int maxResults);
    }

    public partial class RuleEditServiceClient : ServiceClientBase<IRuleEditServiceContract>, IDisposable
    {
        /// <summary>The client holds no connection of its own (see ServiceClientBase), so nothing is released.</summary>
        public void Dispose()
        {
        }

        public string OpenRuleForEditing(AbstractUserContext userContext, string ruleId)
        {
            return Invoke("OpenRuleForEditing", s => s.OpenRuleForEditing(userContext, ruleId));
        }

        public void CancelRuleEdit(AbstractUserContext userContext, string ruleSessionId)
        {
            Invoke("CancelRuleEdit", s => s.CancelRuleEdit(userContext, ruleSessionId));
        }

        public void SaveRuleWithPreview(AbstractUserContext userContext, string ruleSessionId, byte[] pdfPreview, byte[] imagePreview)
        {
            Invoke("SaveRuleWithPreview", s => s.SaveRuleWithPreview(userContext, ruleSessionId, pdfPreview, imagePreview));
        }

        public SimilarRule[] FindDuplicatesRules(AbstractUserContext userContext, string ruleSessionId, string ruleId)
        {
            return Invoke("FindDuplicatesRules", s => s.FindDuplicatesRules(userContext, ruleSessionId, ruleId));
        }

        public RuleStepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, string ruleSessionId)
        {
            return Invoke("GetStepDisplayData", s => s.GetStepDisplayData(userContext, ruleSessionId));
        }

        public void AddStep(AbstractUserContext userContext, string ruleSessionId, string parentGroupId)
        {
            Invoke("AddStep", s => s.AddStep(userContext, ruleSessionId, parentGroupId));
        }

        public void AddAllGroupStep(AbstractUserContext userContext, string ruleSessionId, string parentGroupId)
        {
            Invoke("AddAllGroupStep", s => s.AddAllGroupStep(userContext, ruleSessionId, parentGroupId));
        }

        public void AddAnyGroupStep(AbstractUserContext userContext, string ruleSessionId, string parentGroupId)
        {
            Invoke("AddAnyGroupStep", s => s.AddAnyGroupStep(userContext, ruleSessionId, parentGroupId));
        }

        public void RemoveStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            Invoke("RemoveStep", s => s.RemoveStep(userContext, ruleSessionId, ruleStepId));
        }

        public void CopyRuleStep(AbstractUserContext userContext, string clientId, string ruleSessionId, string ruleStepId)
        {
            Invoke("CopyRuleStep", s => s.CopyRuleStep(userContext, clientId, ruleSessionId, ruleStepId));
        }

        public bool PasteRuleStep(AbstractUserContext userContext, string clientId, string ruleSessionId, string targetId)
        {
            return Invoke("PasteRuleStep", s => s.PasteRuleStep(userContext, clientId, ruleSessionId, targetId));
        }

        public bool CanPasteRuleStep(AbstractUserContext userContext, string clientId)
        {
            return Invoke("CanPasteRuleStep", s => s.CanPasteRuleStep(userContext, clientId));
        }

        public void SetStepAnchorData(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string dataPath)
        {
            Invoke("SetStepAnchorData", s => s.SetStepAnchorData(userContext, ruleSessionId, ruleStepId, dataPath));
        }

        public void SetStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string[] nodePath, string stepId)
        {
            Invoke("SetStep", s => s.SetStep(userContext, ruleSessionId, ruleStepId, nodePath, stepId));
        }

        public void SetTruthTableAnchorData(AbstractUserContext userContext, string ruleSessionId, string[] ruleStepIds, string dataPath)
        {
            Invoke("SetTruthTableAnchorData", s => s.SetTruthTableAnchorData(userContext, ruleSessionId, ruleStepIds, dataPath));
        }

        public void SetTruthTableStep(AbstractUserContext userContext, string ruleSessionId, string[] ruleStepIds, string[] nodePath, string stepId)
        {
            Invoke("SetTruthTableStep", s => s.SetTruthTableStep(userContext, ruleSessionId, ruleStepIds, nodePath, stepId));
        }

        public void SetTruthTableStepDisabled(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, bool disabled)
        {
            Invoke("SetTruthTableStepDisabled", s => s.SetTruthTableStepDisabled(userContext, ruleSessionId, ruleStepId, disabled));
        }

        public void AddTrueAction(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            Invoke("AddTrueAction", s => s.AddTrueAction(userContext, ruleSessionId, ruleStepId));
        }

        public void AddFalseAction(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            Invoke("AddFalseAction", s => s.AddFalseAction(userContext, ruleSessionId, ruleStepId));
        }

        public void RemoveAction(AbstractUserContext userContext, string ruleSessionId, string ruleActionId)
        {
            Invoke("RemoveAction", s => s.RemoveAction(userContext, ruleSessionId, ruleActionId));
        }

        public void SetActionFlow(AbstractUserContext userContext, string ruleSessionId, string ruleActionId, string flowId)
        {
            Invoke("SetActionFlow", s => s.SetActionFlow(userContext, ruleSessionId, ruleActionId, flowId));
        }

        public ObjectEditorInformation GetRuleStepEditors(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            return Invoke("GetRuleStepEditors", s => s.GetRuleStepEditors(userContext, ruleSessionId, ruleStepId));
        }

        public string GetEditContextForRule(AbstractUserContext userContext, string ruleSessionId)
        {
            return Invoke("GetEditContextForRule", s => s.GetEditContextForRule(userContext, ruleSessionId));
        }

        public string GetEditContextForRuleOutputs(AbstractUserContext userContext, string ruleSessionId)
        {
            return Invoke("GetEditContextForRuleOutputs", s => s.GetEditContextForRuleOutputs(userContext, ruleSessionId));
        }

        public string GetEditContextForStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            return Invoke("GetEditContextForStep", s => s.GetEditContextForStep(userContext, ruleSessionId, ruleStepId));
        }

        public string GetEditContextForAction(AbstractUserContext userContext, string ruleSessionId, string ruleActionId)
        {
            return Invoke("GetEditContextForAction", s => s.GetEditContextForAction(userContext, ruleSessionId, ruleActionId));
        }

        public string GetEditContextForTruthTableRow(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, bool includeResult)
        {
            return Invoke("GetEditContextForTruthTableRow", s => s.GetEditContextForTruthTableRow(userContext, ruleSessionId, ruleStepId, includeResult));
        }

        public string GetEditContextForTruthTableRowResult(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            return Invoke("GetEditContextForTruthTableRowResult", s => s.GetEditContextForTruthTableRowResult(userContext, ruleSessionId, ruleStepId));
        }

        public string GetAnchorMappingContextForStep(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            return Invoke("GetAnchorMappingContextForStep", s => s.GetAnchorMappingContextForStep(userContext, ruleSessionId, ruleStepId));
        }

        public DataDescription[] GetDataDescriptions(AbstractUserContext userContext, string ruleSessionId)
        {
            return Invoke("GetDataDescriptions", s => s.GetDataDescriptions(userContext, ruleSessionId));
        }

        public DataDescription[] GetSubDataDescriptions(AbstractUserContext userContext, string ruleSessionId, string dataPath)
        {
            return Invoke("GetSubDataDescriptions", s => s.GetSubDataDescriptions(userContext, ruleSessionId, dataPath));
        }

        public DataDescriptionsAndAnchor GetDataDescriptionsAndAnchor(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            return Invoke("GetDataDescriptionsAndAnchor", s => s.GetDataDescriptionsAndAnchor(userContext, ruleSessionId, ruleStepId));
        }

        public DataDescriptionsAndAnchor GetSubDataDescriptionsAndAnchor(AbstractUserContext userContext, string ruleSessionId, string dataPath, string ruleStepId)
        {
            return Invoke("GetSubDataDescriptionsAndAnchor", s => s.GetSubDataDescriptionsAndAnchor(userContext, ruleSessionId, dataPath, ruleStepId));
        }

        public DataPair[] SearchDataDescriptions(AbstractUserContext userContext, string ruleSessionId, string criteria)
        {
            return Invoke("SearchDataDescriptions", s => s.SearchDataDescriptions(userContext, ruleSessionId, criteria));
        }

        public string[] GetToolboxCategories(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string[] nodePath)
        {
            return Invoke("GetToolboxCategories", s => s.GetToolboxCategories(userContext, ruleSessionId, ruleStepId, nodePath));
        }

        public FlowStepToolboxInformation[] GetToolboxStepsInformation(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string[] nodePath)
        {
            return Invoke("GetToolboxStepsInformation", s => s.GetToolboxStepsInformation(userContext, ruleSessionId, ruleStepId, nodePath));
        }

        public FlowStepToolboxInformation[] GetFlatToolboxStepsInformation(AbstractUserContext userContext, string ruleSessionId, string ruleStepId)
        {
            return Invoke("GetFlatToolboxStepsInformation", s => s.GetFlatToolboxStepsInformation(userContext, ruleSessionId, ruleStepId));
        }

        public FlowStepToolboxInformation[] SearchToolboxStepsInformation(AbstractUserContext userContext, string ruleSessionId, string ruleStepId, string searchString, int maxResults)
        {
            return Invoke("SearchToolboxStepsInformation", s => s.SearchToolboxStepsInformation(userContext, ruleSessionId, ruleStepId, searchString, maxResults));
        }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Edit
{
    /// <summary>The data a rule step can read, and the path its anchor points at.</summary>
    public partial class DataDescriptionsAndAnchor
    {
        public DataDescription[] Variables { get; set; }
        public string AnchorDataPath { get; set; }
    }
}

namespace DecisionsFramework.Design.Properties
{
    /// <summary>The object editors offered for an object.</summary>
    public partial class ObjectEditorInformation
    {
        public EditorInformation[] Editors { get; set; }
    }
}
