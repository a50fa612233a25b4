// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the server's action types the
// portal's action handlers run (data classes holding what the server fills in), their choice and answer
// types, and the element-creation actions. Only the members the handlers read are here.
using System;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Design.Properties.Attributes;

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    /// <summary>How a text answer is typed in.</summary>
    public enum TextType
    {
        Default,
        Text,
        Multiline,
        Html
    }

    /// <summary>Which files a file action offers to pick.</summary>
    public enum FileFilter
    {
        All,
        Images,
        Text
    }

    /// <summary>How a single choice is offered.</summary>
    public enum MakeSelectionType
    {
        Dropdown,
        ListBox,
        RadioButtons
    }

    /// <summary>How a multiple choice is offered.</summary>
    public enum MakeMultiSelectionType
    {
        CheckList
    }

    /// <summary>One choice of a selection action: the value sent back and the text shown.</summary>
    public partial class ActionSelectionItem
    {
        public string Id { get; set; }
        public string DisplayText { get; set; }
    }

    public partial class TitleAndDescription
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public partial class SimpleAction : BaseActionType
    {
        public string Message { get; set; }
    }

    public partial class GoToFolderPageAction : BaseActionType
    {
        public string FolderId { get; set; }
        public string PageName { get; set; }
        public bool InNewWindow { get; set; }
    }

    /// <summary>An action that asks the user for one value: the dialog's title and label.</summary>
    public abstract partial class GetDataAction : BaseActionType
    {
        public string Title { get; set; }
        public string Label { get; set; }
    }

    public partial class GetStringAction : GetDataAction
    {
        public string CurrentAnswer { get; set; }
        public GetTextType TextType { get; set; }
        public bool EnforceNotEmptyRule { get; set; }
        public bool ShowCopyText { get; set; }
    }

    public partial class GetStringGoToFolderAction : GetDataAction
    {
        public string CurrentAnswer { get; set; }
        public GetTextType TextType { get; set; }
    }

    public partial class GetBoolAction : GetDataAction
    {
        public bool CurrentAnswer { get; set; }
    }

    public partial class GetFileAction : GetDataAction
    {
        public FileFilter Filter { get; set; }
    }

    /// <summary>Min and max both 0 mean no range.</summary>
    public partial class GetIntAction : GetDataAction
    {
        public int CurrentAnswer { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
    }

    public partial class GetDecimalAction : GetDataAction
    {
        public decimal CurrentAnswer { get; set; }
    }

    public partial class GetNullableDecimalAction : GetDataAction
    {
        public decimal? CurrentAnswer { get; set; }
    }

    public partial class GetDateTimeAction : GetDataAction
    {
        public DateTime CurrentAnswer { get; set; }
    }

    public partial class GetTimeSpanAction : GetDataAction
    {
        public TimeSpan CurrentAnswer { get; set; }
    }

    public partial class GetTitleAndDescriptionAction : GetDataAction
    {
        public TitleAndDescription CurrentAnswer { get; set; }
        public TextType TextType { get; set; }
        public bool EnsureTitleNotEmpty { get; set; }
        public bool EnsureDescriptionNotEmpty { get; set; }
    }

    public partial class GetTitleDescriptionAndFileAction : GetTitleAndDescriptionAction
    {
        public bool EnsureFileNotEmpty { get; set; }
    }

    /// <summary>An action that edits an entity in a property editor of at least the given size.</summary>
    public abstract partial class EntityEditorAction : BaseActionType
    {
        public string ForTypeName { get; set; }
        public int MinEditorWidth { get; set; }
        public int MinEditorHeight { get; set; }
    }

    public partial class AddEntityAction : EntityEditorAction
    {
    }

    public partial class EditEntityAction : EntityEditorAction
    {
        public bool IsReadOnly { get; set; }
    }

    public partial class EditObjectAction : EditEntityAction
    {
        public string Title { get; set; }
    }

    public partial class EditProviderAction : BaseActionType
    {
        public int MinEditorWidth { get; set; }
        public int MinEditorHeight { get; set; }
    }

    /// <summary>An action that has the user pick entities of the given types.</summary>
    public partial class BaseSelectEntityAction : BaseActionType
    {
        public EntityTypeInfo[] EntityTypeInfos { get; set; }
        public string[] TypeNames { get; set; }
        public string Title { get; set; }
        public string[] Filters { get; set; }
        public string RootFolderID { get; set; }
        public PickerFolders ShowFolders { get; set; }
        public PickerFolders ExpandFolders { get; set; }
        public PickerEntityVisibility EntityVisibility { get; set; }
        public PickerFolderVisibility FolderVisibility { get; set; }
        /// <summary>The actions offered on the picked entity.</summary>
        public BaseActionType[] Actions { get; set; }
    }

    public partial class SelectEntityAction : BaseSelectEntityAction
    {
        public string SelectedEntityID { get; set; }
    }

    public partial class SelectFolderAction : BaseSelectEntityAction
    {
        public string SelectedEntityID { get; set; }
    }

    public partial class SelectMultipleEntityAction : BaseSelectEntityAction
    {
        public string[] SelectedEntityIDs { get; set; }
    }

    public partial class SelectHostingAccountAction : BaseSelectEntityAction
    {
    }

    public partial class MakeSelectionSearchAction : GetDataAction
    {
        public ActionSelectionItem[] Choices { get; set; }
        public string CurrentSelection { get; set; }
        public string ProcessButtonText { get; set; }
    }

    public partial class MergeEditorAction : BaseActionType
    {
    }

    public partial class OpenFlowInNewWindowAction : BaseActionType
    {
        /// <summary>The flow's alias; null runs it by its id.</summary>
        public string Alias { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    using DecisionsFramework.ServiceLayer.Actions;

    /// <summary>An action that creates an element (flow, form, rule...) in a folder, from an optional template.</summary>
    public partial class CreateElementAction : BaseActionType
    {
        /// <summary>The folder the element goes in; empty means the folder the action runs on.</summary>
        public string FolderId { get; set; }
        public string PreselectedTemplateId { get; set; }
        public string BaseName { get; set; }
        public string CreateDialogTitle { get; set; }
    }

    /// <summary>A create action whose element gets a behavior (by type name).</summary>
    public partial class CreateElementWithBehaviorAction : CreateElementAction
    {
        public string BehaviorType { get; set; }
    }

    /// <summary>The field of an entity a generated description is written to.</summary>
    public partial class GenerateDescriptionField
    {
    }

    public partial class CreateFlowAction : CreateElementAction { }
    public partial class CreateRuleAction : CreateElementAction { }
    public partial class CreateTruthTableAction : CreateElementAction { }
    public partial class CreateFormAction : CreateElementAction { }
    public partial class CreateFormBackgroundAction : CreateElementAction { }
    public partial class CreateEndFormAction : CreateElementAction { }
    public partial class CreatePageAction : CreateElementAction { }
    public partial class CreateReportAction : CreateElementAction { }
    public partial class CreateReportPageAction : CreateElementAction { }
    public partial class CreateReportViaWizardAction : CreateElementAction { }
    public partial class CreatePrintPageTemplateAction : CreateElementAction { }
    public partial class CreateTextMergeAction : CreateElementAction { }
    public partial class CreateCellsMergeAction : CreateElementAction { }
    public partial class CreateAgentFlowAction : CreateElementAction { }
    public partial class CreateNotificationFlowAction : CreateElementAction { }
    public partial class CreateFolderFlowAction : CreateElementAction { }
    public partial class CreateFolderBehaviorActionFlowAction : CreateElementWithBehaviorAction { }
    public partial class CreateFlowExecutionActionFlowAction : CreateElementAction { }
    public partial class CreateEntityActionFlowAction : CreateElementAction { }
    public partial class CreateEntityGroupActionFlowAction : CreateElementAction { }
    public partial class CreateEntityBeforeSaveFlowAction : CreateElementAction { }
    public partial class CreateEntityAfterSaveFlowAction : CreateElementAction { }
    public partial class CreateEntityBeforeDeleteFlowAction : CreateElementAction { }
    public partial class CreateEntityAfterDeleteFlowAction : CreateElementAction { }
    public partial class CreateValidationEntityActionFlowAction : CreateElementAction { }
    public partial class CreateEntityValidationSimpleRuleAction : CreateElementAction { }
    public partial class CreateEntityValidationAdvanceRuleAction : CreateElementAction { }

    public partial class CreateGenerateDescriptionFlowAction : CreateElementAction
    {
        public GenerateDescriptionField ForField { get; set; }
    }

    public partial class CreateGenerateDescriptionTextMergeAction : CreateElementAction
    {
        public GenerateDescriptionField ForField { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceCatalog
{
    /// <summary>One item of a reorder action: its key and the text shown.</summary>
    public partial class ReorderItemKeyValuePair
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
