// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the service operations and data
// members the form components of part 006 call (called members only). Each client operation reaches the
// implementation registered with ServiceClientFactory.
using System;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial interface IFolderServiceContract
    {
        FolderForTree[] GetMyRootFoldersForTree(AbstractUserContext userContext);
        void CommitAdditionalFolderData(AbstractUserContext userContext, string folderId, DataPair[] data);
    }

    public partial class FolderServiceClient
    {
        /// <summary>The top folders of the user's own tree.</summary>
        public FolderForTree[] GetMyRootFoldersForTree(AbstractUserContext userContext)
        {
            return Invoke("GetMyRootFoldersForTree", s => s.GetMyRootFoldersForTree(userContext));
        }

        /// <summary>Stores the changed additional data of a folder.</summary>
        public void CommitAdditionalFolderData(AbstractUserContext userContext, string folderId, DataPair[] data)
        {
            Invoke("CommitAdditionalFolderData", s => s.CommitAdditionalFolderData(userContext, folderId, data));
        }

        /// <summary>Actions of an entity that match any of the search texts by name.</summary>
        public DecisionsFramework.ServiceLayer.Actions.BaseActionType[] SearchForActionsForAnyEntity(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.EntityActionType[] actionTypes, string entityTypeName, string entityId, string[] searchTexts)
        {
            return SearchForActionsForAnyEntity(userContext, actionTypes, entityTypeName, entityId, searchTexts, DecisionsFramework.ServiceLayer.Actions.ActionSearchType.ByName);
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public partial class Account
    {
        /// <summary>The account's display name.</summary>
        public string EntityName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Image
{
    public partial class ImageInfo
    {
        /// <summary>The library image or document the image stands for, as a link of the element that shows it.</summary>
        public DecisionsFramework.Design.ElementUsageData[] GetElementUsages()
        {
            string id = ImageType == ImageInfoType.LibraryImage ? ImageId : ImageType == ImageInfoType.LibraryDocument ? DocumentId : null;
            if (string.IsNullOrEmpty(id))
                return new DecisionsFramework.Design.ElementUsageData[0];
            return new[] { new DecisionsFramework.Design.ElementUsageData { ToEntityId = id, Role = "Image" } };
        }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial interface IFlowExecutionServiceContract
    {
        FlowCompletedInstruction RunSyncFlowWithData(AbstractUserContext userContext, string flowId, DataPair[] inputs);
    }

    public partial class FlowExecutionServiceClient
    {
        /// <summary>Runs the flow to its end with the given inputs and returns its result.</summary>
        public FlowCompletedInstruction RunSyncFlowWithData(AbstractUserContext userContext, string flowId, DataPair[] inputs)
        {
            return Invoke("RunSyncFlowWithData", s => s.RunSyncFlowWithData(userContext, flowId, inputs));
        }
    }

    public partial class FlowCompletedInstruction
    {
        /// <summary>The outputs the flow ended with.</summary>
        public DataPair[] ResultData { get; set; }
    }
}

namespace DecisionsFramework.Design.Text
{
    public partial interface ITextMergeServiceContract
    {
        string FetchHtmlFromUrl(AbstractUserContext userContext, string url);
    }

    public partial class TextMergeServiceClient
    {
        /// <summary>The HTML the server reads from the URL.</summary>
        public string FetchHtmlFromUrl(AbstractUserContext userContext, string url)
        {
            return Invoke("FetchHtmlFromUrl", s => s.FetchHtmlFromUrl(userContext, url));
        }
    }
}

namespace DecisionsFramework.Design.Form
{
    public partial interface IFormEditServiceContract
    {
        DataPair GetEditedObject(AbstractUserContext userContext, string editorId);
    }

    public partial class FormEditServiceClient
    {
        /// <summary>The object edited in the edit context, as a named value.</summary>
        public DataPair GetEditedObject(AbstractUserContext userContext, string editorId)
        {
            return Invoke("GetEditedObject", s => s.GetEditedObject(userContext, editorId));
        }
    }
}

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public partial class ReportColumnInfo
    {
        /// <summary>Cells of the column are shown as links.</summary>
        public bool IsLink { get; set; }
        public bool AllowEdit { get; set; }
        /// <summary>Type name of the renderer that builds the column's cells instead of the default one.</summary>
        public string CustomReportColumnRenderer { get; set; }
    }
}

namespace DecisionsFramework.Design.Page.Layouts
{
    public enum ExportTextAlignment
    {
        Left,
        Center,
        Right,
        Top,
        Middle,
        Bottom
    }

    /// <summary>A text placed in an exported document.</summary>
    public partial class ExportText : ExportElement
    {
        public string Text { get; set; }
        public ExportTextAlignment HorizontalAlignment { get; set; }
        public ExportTextAlignment VerticalAlignment { get; set; }
    }
}

namespace DecisionsFramework
{
    public partial class ValidationIssue
    {
        /// <summary>Name of the property the issue is about (the same as PropertyName).</summary>
        public string ReferenceProperty
        {
            get { return PropertyName; }
            set { PropertyName = value; }
        }
    }
}
