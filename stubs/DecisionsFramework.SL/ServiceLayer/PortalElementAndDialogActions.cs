// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): more of the server's action
// types that part 012's action handlers run (data classes holding what the server fills in): the actions on
// element registrations (edit, preview, run, debug), the common dialog actions and the folder flow actions.
// Only the members the handlers read are here.
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.ServiceLayer.Actions
{
    /// <summary>Runs a flow that waits on a form: the instruction that shows the form.</summary>
    public partial class RunFlowWithFormAction : BaseActionType
    {
        public FlowExecutionStateInstruction Intruction { get; set; }
    }

    public partial class ExportEntitiesAction : BaseActionType
    {
        public string ModuleName { get; set; }
    }

    public partial class SetClientLogCategoriesAction : BaseActionType
    {
        public ClientLogCategoriesSetType SetType { get; set; }
    }

    /// <summary>Whether the client log categories are switched one by one or all at once.</summary>
    public enum ClientLogCategoriesSetType
    {
        EnableDisableCategories,
        EnableAllCategories,
        DisableAllCategories
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    using DecisionsFramework.ServiceLayer.Actions;

    /// <summary>An action on one element registration (a flow, form, page, report, rule...).</summary>
    public partial class RegistrationElementAction : BaseActionType
    {
        public string ElementId { get; set; }
    }

    public partial class EditFlowAction : RegistrationElementAction { }
    public partial class EditAgentFlowAction : RegistrationElementAction { }
    public partial class EditFormAction : RegistrationElementAction { }
    public partial class EditEndFormAction : RegistrationElementAction { }
    public partial class EditFormBackgroundAction : RegistrationElementAction { }
    public partial class EditPageAction : RegistrationElementAction { }
    public partial class EditReportAction : RegistrationElementAction { }
    public partial class EditReportViaWizardAction : RegistrationElementAction { }
    public partial class EditTextMergeAction : RegistrationElementAction { }
    public partial class PreviewFormAction : RegistrationElementAction { }
    public partial class PreviewEndFormAction : RegistrationElementAction { }
    public partial class PreviewPageAction : RegistrationElementAction { }
    public partial class DebugFlowAction : RegistrationElementAction { }
    public partial class DebugRuleAction : RegistrationElementAction { }
    public partial class DirectDebugFlowAction : RegistrationElementAction { }

    public partial class PreviewReportAction : RegistrationElementAction
    {
        public bool PassInFolderIdAsParam { get; set; }
    }

    public partial class PreviewTextMergeAction : RegistrationElementAction
    {
        public string SubElementType { get; set; }
        public bool ViewCellsInMVC { get; set; }
    }

    public partial class ExportPageAction : RegistrationElementAction
    {
        public string OverridenFolderId { get; set; }
    }

    public partial class DownloadReportDataAction : RegistrationElementAction
    {
        /// <summary>"XLSX" or "CSV".</summary>
        public string PrintFormat { get; set; }
    }

    public partial class OpenDesignerInNewWindowAction : RegistrationElementAction
    {
        public ElementType ElementType { get; set; }
        public bool IsKnownEditedType { get; set; }
    }

    public partial class RunFlowAction : RegistrationElementAction
    {
        public bool PassEntityIdAsInput { get; set; }
    }

    /// <summary>Runs the flow asking the user for its inputs.</summary>
    public partial class RunFlowFromInputAction : RunFlowAction { }

    public partial class RunAgentFlowAction : RunFlowAction { }

    public partial class RunFlowWithDataAction : RegistrationElementAction
    {
        public DataPair[] Data { get; set; }
        public bool UsePositionalData { get; set; }
    }

    public partial class CopyRunFlowUrlToClipboardAction : BaseActionType
    {
        public string Alias { get; set; }
        public bool HasInputData { get; set; }
    }

    public partial class EditThemeAction : BaseActionType
    {
        public string ThemeName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder.FolderUserActions
{
    using DecisionsFramework.ServiceLayer.Actions;

    /// <summary>Runs a flow for a folder; TestForFlowInputs asks for the inputs the folder does not give.</summary>
    public partial class RunFolderFlowAction : BaseActionType
    {
        public string FlowId { get; set; }
        public bool TestForFlowInputs { get; set; }
    }

    public partial class RunFolderFlowGroupAction : BaseActionType
    {
        public string FlowId { get; set; }
        public bool TestForFlowInputs { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    using DecisionsFramework.ServiceLayer.Actions;

    public partial class ApproveRejectAction : GetDataAction
    {
        public string ApproveButtonLabel { get; set; }
        public string RejectButtonLabel { get; set; }
        public bool AskForNotes { get; set; }
        public bool RequireApproveNotes { get; set; }
        public bool RequireRejectNotes { get; set; }
    }

    public partial class ConfirmAction : GetDataAction
    {
        public string ConfirmButtonLabel { get; set; }
        public string NonConfirmButtonLabel { get; set; }
        public bool OkOnly { get; set; }
        public string GroupActionConfirmationMessage { get; set; }
    }

    public partial class ConfirmGoToFolderAction : ConfirmAction
    {
        public string FolderId { get; set; }
        public string PageName { get; set; }
        public bool InNewWindow { get; set; }
        public bool ShowAlternativeView { get; set; }
    }

    public partial class CopyPortalUrlToClipboardAction : BaseActionType
    {
        public string RelativeUrl { get; set; }
    }

    public partial class CopyTextAction : BaseActionType
    {
        public string TextToCopy { get; set; }
    }

    public partial class DeleteEntityAction : BaseActionType { }

    public partial class DisplayMethodReturnAction : BaseActionType { }

    public partial class DisplayStringAction : BaseActionType
    {
        public string Text { get; set; }
    }

    public partial class DownloadFileAction : BaseActionType
    {
        public FileInfoData FileInfo { get; set; }
        public bool SuggestFileName { get; set; }
    }

    public partial class OpenFileAction : BaseActionType
    {
        public FileInfoData FileInfo { get; set; }
    }

    public partial class EditListAction : GetDataAction
    {
        public string[] CurrentList { get; set; }
    }

    public partial class EntityBrowseAction : BaseActionType
    {
        public ResultData ResultData { get; set; }
    }

    public partial class FolderBrowseSearchAction : BaseActionType
    {
        public string FolderBehaviorTypeName { get; set; }
    }

    public partial class FolderEntityBrowseSearchAction : BaseActionType
    {
        public FolderEntityData EntityData { get; set; }
    }

    /// <summary>Which entity type a folder entity search picks, and for which invoking entity.</summary>
    public partial class FolderEntityData
    {
        public string PickEntityType { get; set; }
        public string PickEntityExtensionType { get; set; }
        public string InvokedEntityType { get; set; }
        public string InvokedEntityExtensionType { get; set; }
        /// <summary>The entity the user picked.</summary>
        public string PickEntityID { get; set; }
        public string PickEntityName { get; set; }
    }

    public partial class InstallServiceAction : BaseActionType
    {
        public bool AllowServiceDLL { get; set; }
        public bool AllowSilverLightDLL { get; set; }
        public bool AllowWebDLL { get; set; }
        public bool AllowWebPages { get; set; }
    }

    public partial class MakeStringSelectionAction : GetDataAction
    {
        public string ProcessButtonText { get; set; }
        public MakeSelectionType SelectionType { get; set; }
        public ActionSelectionItem[] Choices { get; set; }
        public string CurrentSelection { get; set; }
        public bool AllowOther { get; set; }
    }

    public partial class MakeEnumSelectionAction : GetDataAction
    {
        public string ProcessButtonText { get; set; }
        public MakeSelectionType SelectionType { get; set; }
        public ActionSelectionItem[] Choices { get; set; }
        public string CurrentSelection { get; set; }
    }

    public partial class MakeObjectSelectionAction : GetDataAction
    {
        public string ProcessButtonText { get; set; }
        public MakeSelectionType SelectionType { get; set; }
        public ActionSelectionItem[] Choices { get; set; }
        public string CurrentSelection { get; set; }
    }

    public partial class MakeMultiSelectionAction : GetDataAction
    {
        public string ProcessButtonText { get; set; }
        public MakeMultiSelectionType SelectionType { get; set; }
        public ActionSelectionItem[] Choices { get; set; }
        public string[] CurrentSelection { get; set; }
    }

    public partial class OpenPortalUrlAction : BaseActionType
    {
        public string RelativeUrl { get; set; }
        public string PageId { get; set; }
        public string Action { get; set; }
        public bool OpenInNewWindow { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public partial class OpenUrlAction : BaseActionType
    {
        public string Url { get; set; }
        public bool IsRelative { get; set; }
        public bool HasChrome { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public partial class ReorderItemAction : BaseActionType
    {
        public DecisionsFramework.ServiceLayer.Services.ServiceCatalog.ReorderItemKeyValuePair[] ReorderItemData { get; set; }
    }

    public partial class RunFlowFromInstructionAction : BaseActionType { }

    public partial class SelectAccountsAction : BaseActionType
    {
        public Account[] Accounts { get; set; }
        public string GroupID { get; set; }
    }

    public partial class SelectGroupsAction : BaseActionType
    {
        public Group[] Groups { get; set; }
        public string[] Filters { get; set; }
    }

    public partial class SendEmailAction : BaseActionType
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public FileData Attachment { get; set; }
    }

    public partial class SendPortalUrlAction : BaseActionType
    {
        public string LinkName { get; set; }
        public string RelativeUrl { get; set; }
    }

    public partial class TweetAction : BaseActionType
    {
        public string Message { get; set; }
    }

    public partial class ViewServiceCallAPIAction : BaseActionType
    {
        public string ComponentRegistrationId { get; set; }
        public string ElementType { get; set; }
        public string InstanceName { get; set; }
        public bool OpenInNewWindow { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public partial class ViewTwoFilesAction : BaseActionType
    {
        public FileData LeftFile { get; set; }
        public FileData RightFile { get; set; }
        public string LeftHeaderText { get; set; }
        public string RightHeaderText { get; set; }
    }
}
