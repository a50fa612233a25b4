// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the service operations and
// data classes the page parts of part 007 call (notifications, comments, documents, folder tagging, favorites
// and permissions, configuration storage, logging, the application store). Called members only; each client
// operation reaches the implementation registered with ServiceClientFactory (no server here).
using System;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Notifications
{
    /// <summary>How a notification reaches its user.</summary>
    public enum NotificationMode
    {
        Email,
        InApp,
        InternalMessage
    }

    /// <summary>A user's subscription to one notification type, in a folder or as a default.</summary>
    public class Notification
    {
        public string NotificationID { get; set; }
        public string NotificationTypeName { get; set; }
        /// <summary>Names of the NotificationMode values the user is notified by.</summary>
        public string[] NotificationModes { get; set; }
        public bool Enabled { get; set; }
        public string EntityFolderID { get; set; }
    }

    /// <summary>A registered kind of notification.</summary>
    public class NotificationType
    {
        public string EntityName { get; set; }
    }

    /// <summary>A notification as a folder lists it (folder data "Notify"); defaults are not folder-specific.</summary>
    public class Notify
    {
        public Notification Notification { get; set; }
        public bool isnotDefault { get; set; }
    }

    public partial interface INotificationServiceContract
    {
        NotificationType[] GetNotificationTypes(AbstractUserContext userContext);
        Notification GetNotification(AbstractUserContext userContext, string notificationId);
        void AddNotification(AbstractUserContext userContext, Notification notification);
        void SaveNotificationToMe(AbstractUserContext userContext, Notification notification);
        Notification[] GetDefaultNotificationByTypes(AbstractUserContext userContext, string[] notificationTypes);
        Notification[] GetNotificationsInFolderByTypes(AbstractUserContext userContext, string folderId, string[] notificationTypes);
    }

    public partial class NotificationServiceClient : ServiceClientBase<INotificationServiceContract>
    {
        public NotificationType[] GetNotificationTypes(AbstractUserContext userContext)
        {
            return Invoke("GetNotificationTypes", s => s.GetNotificationTypes(userContext));
        }

        public Notification GetNotification(AbstractUserContext userContext, string notificationId)
        {
            return Invoke("GetNotification", s => s.GetNotification(userContext, notificationId));
        }

        /// <summary>Stores a changed notification.</summary>
        public void AddNotification(AbstractUserContext userContext, Notification notification)
        {
            Invoke("AddNotification", s => s.AddNotification(userContext, notification));
        }

        /// <summary>Subscribes the calling user to a notification in notification.EntityFolderID.</summary>
        public void SaveNotificationToMe(AbstractUserContext userContext, Notification notification)
        {
            Invoke("SaveNotificationToMe", s => s.SaveNotificationToMe(userContext, notification));
        }

        public Notification[] GetDefaultNotificationByTypes(AbstractUserContext userContext, string[] notificationTypes)
        {
            return Invoke("GetDefaultNotificationByTypes", s => s.GetDefaultNotificationByTypes(userContext, notificationTypes));
        }

        public Notification[] GetNotificationsInFolderByTypes(AbstractUserContext userContext, string folderId, string[] notificationTypes)
        {
            return Invoke("GetNotificationsInFolderByTypes", s => s.GetNotificationsInFolderByTypes(userContext, folderId, notificationTypes));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Comment
{
    public enum CommentType
    {
        Normal,
        Document,
        Quick
    }

    public partial class Comment
    {
        public string CommentName { get; set; }
        public CommentType Type { get; set; }
    }

    public partial interface ICommentServiceContract
    {
        void AddComment(AbstractUserContext userContext, string folderId, Comment comment);
        void AddDocumentComment(AbstractUserContext userContext, string folderId, Comment comment, FileData file);
        void AddQuickComment(AbstractUserContext userContext, string entityId, string comment);
    }

    public partial class CommentServiceClient
    {
        public void AddComment(AbstractUserContext userContext, string folderId, Comment comment)
        {
            Invoke("AddComment", s => s.AddComment(userContext, folderId, comment));
        }

        /// <summary>Adds a comment with an attached file.</summary>
        public void AddDocumentComment(AbstractUserContext userContext, string folderId, Comment comment, FileData file)
        {
            Invoke("AddDocumentComment", s => s.AddDocumentComment(userContext, folderId, comment, file));
        }

        /// <summary>Adds a plain text comment to an entity (or folder).</summary>
        public void AddQuickComment(AbstractUserContext userContext, string entityId, string comment)
        {
            Invoke("AddQuickComment", s => s.AddQuickComment(userContext, entityId, comment));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    /// <summary>What a "get title, description and file" action collects to add a document.</summary>
    public class TitleDescriptionAndFile
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public FileData File { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions
{
    public partial class ActionHeader
    {
        /// <summary>The action asks for a title, description and file (it adds a document).</summary>
        public bool IsGetTitleDescriptionAndFileAction { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Document
{
    using DecisionsFramework.ServiceLayer.Actions.Common;

    public partial class Document
    {
        public string EntityName { get; set; }
        public string EntityDescription { get; set; }
        public string EntityFolderID { get; set; }
        /// <summary>The file's extension.</summary>
        public string DocumentType { get; set; }
    }

    public partial interface IDocumentService
    {
        FileData GetDocumentData(AbstractUserContext userContext, string documentId);
        void AddDocumentInFolder(AbstractUserContext userContext, Document document, FileData data);
        void AddDocument(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile data);
        Document[] GetDocumentsWithTumbnailsByFolderId(AbstractUserContext userContext, string folderId);
        FileData GetDocumentThumbnailData(AbstractUserContext userContext, string documentId);
    }

    public partial class DocumentServiceClient
    {
        public FileData GetDocumentData(AbstractUserContext userContext, string documentId)
        {
            return Invoke("GetDocumentData", s => s.GetDocumentData(userContext, documentId));
        }

        /// <summary>Stores the document (under document.DocumentID) with its file in document.EntityFolderID.</summary>
        public void AddDocumentInFolder(AbstractUserContext userContext, Document document, FileData data)
        {
            Invoke("AddDocumentInFolder", s => s.AddDocumentInFolder(userContext, document, data));
        }

        public void AddDocument(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile data)
        {
            Invoke("AddDocument", s => s.AddDocument(userContext, folderId, data));
        }

        public Document[] GetDocumentsWithTumbnailsByFolderId(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetDocumentsWithTumbnailsByFolderId", s => s.GetDocumentsWithTumbnailsByFolderId(userContext, folderId));
        }

        public FileData GetDocumentThumbnailData(AbstractUserContext userContext, string documentId)
        {
            return Invoke("GetDocumentThumbnailData", s => s.GetDocumentThumbnailData(userContext, documentId));
        }
    }
}

namespace DecisionsFramework.ServiceLayer
{
    /// <summary>Base of the stored entities: the name they are shown by.</summary>
    public abstract partial class AbstractEntity
    {
        public string EntityName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>What an account may do in a folder (flags).</summary>
    [Flags]
    public enum FolderPermission
    {
        None = 0,
        View = 1,
        Execute = 2,
        Modify = 4,
        Delete = 8,
        Administer = 16,
        ViewReference = 32,
        InherieViewReference = 64
    }

    /// <summary>An entity found by the portal search.</summary>
    public partial class PlatformEntityData
    {
        public string EntityId { get; set; }
        public string EntityName { get; set; }
        public string EntityTypeName { get; set; }
        public string EntityDescription { get; set; }
        public string FolderId { get; set; }
        public bool IsFolder { get; set; }
    }

    public partial class Folder : AbstractEntity
    {
        /// <summary>Full name of the folder's behavior type.</summary>
        public string FolderTypeName { get; set; }
    }

    public partial class FolderViewData
    {
        public DecisionsFramework.ServiceLayer.Actions.ActionHeader[] ActionHeaders { get; set; }
        public SubFolderViewData[] SubFolders { get; set; }
        /// <summary>Id of the context provider that edits the folder's data, if any.</summary>
        public string ContextProviderID { get; set; }
        /// <summary>The folder's data may be viewed but not edited.</summary>
        public bool ReadOnlyEditControls { get; set; }
    }

    public partial interface IFolderServiceContract
    {
        PlatformEntityData[] SearchPlatformEntity(AbstractUserContext userContext, string searchText, EntityTypeInfo[] types, bool includeFolders, bool includeDescription);
        Folder[] GetMyFavorites(AbstractUserContext userContext);
        ParentFolderData[] GetParentFolders(AbstractUserContext userContext, string folderId);
        EntitySearchReturn GetEntitiesForFolder(AbstractUserContext userContext, string folderId, EntityTypeInfo[] types, int maxCount);
        FolderPermission GetAccountEffectivePermission(AbstractUserContext userContext, string folderId, string accountId);
        EntityHeaderData[] GetTaggedEntities(AbstractUserContext userContext, string tagName);
    }

    public partial class FolderServiceClient
    {
        public PlatformEntityData[] SearchPlatformEntity(AbstractUserContext userContext, string searchText, EntityTypeInfo[] types, bool includeFolders, bool includeDescription)
        {
            return Invoke("SearchPlatformEntity", s => s.SearchPlatformEntity(userContext, searchText, types, includeFolders, includeDescription));
        }

        /// <summary>The folders the user marked as favorites.</summary>
        public Folder[] GetMyFavorites(AbstractUserContext userContext)
        {
            return Invoke("GetMyFavorites", s => s.GetMyFavorites(userContext));
        }

        public ParentFolderData[] GetParentFolders(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetParentFolders", s => s.GetParentFolders(userContext, folderId));
        }

        public EntitySearchReturn GetEntitiesForFolder(AbstractUserContext userContext, string folderId, EntityTypeInfo[] types, int maxCount)
        {
            return Invoke("GetEntitiesForFolder", s => s.GetEntitiesForFolder(userContext, folderId, types, maxCount));
        }

        public FolderPermission GetAccountEffectivePermission(AbstractUserContext userContext, string folderId, string accountId)
        {
            return Invoke("GetAccountEffectivePermission", s => s.GetAccountEffectivePermission(userContext, folderId, accountId));
        }

        /// <summary>Every entity carrying the tag, of any type.</summary>
        public EntityHeaderData[] GetTaggedEntities(AbstractUserContext userContext, string tagName)
        {
            return Invoke("GetTaggedEntities", s => s.GetTaggedEntities(userContext, tagName));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>Selects registrations whose name or description contains TextToSearch.</summary>
    public partial class TextFilter : BaseElementRegistrationFilter
    {
        public string TextToSearch { get; set; }
    }

    /// <summary>Selects reports that have a matrix.</summary>
    public partial class HasMatrixFilter : BaseElementRegistrationFilter
    {
    }

    /// <summary>Selects reports that have subtotals or groupings.</summary>
    public partial class HasSubtotalsOrGroupingsFilter : BaseElementRegistrationFilter
    {
    }

    /// <summary>Selects registrations in ParentFolderId (TypeOfSearch: that folder only, or below it).</summary>
    public partial class ParentFolderFilter : BaseElementRegistrationFilter
    {
        public string ParentFolderId { get; set; }
        public FolderSearchType TypeOfSearch { get; set; }
    }

    public partial interface IConfigurationStorageServiceContract
    {
        ElementRegistration[] FindConfigurationsInFolderByName(AbstractUserContext userContext, string folderId, string name);
        byte[] GetPreviewImage(AbstractUserContext userContext, string elementRegistrationId);
        ElementRegistration[] FindConfigurationsInFolder(AbstractUserContext userContext, string folderId, ElementType[] elementTypes);
    }

    public partial class ConfigurationStorageServiceClient
    {
        public ElementRegistration[] FindConfigurationsInFolderByName(AbstractUserContext userContext, string folderId, string name)
        {
            return Invoke("FindConfigurationsInFolderByName", s => s.FindConfigurationsInFolderByName(userContext, folderId, name));
        }

        /// <summary>The preview picture of an element (image bytes).</summary>
        public byte[] GetPreviewImage(AbstractUserContext userContext, string elementRegistrationId)
        {
            return Invoke("GetPreviewImage", s => s.GetPreviewImage(userContext, elementRegistrationId));
        }

        /// <summary>The registrations in the folder of any of the element types.</summary>
        public ElementRegistration[] FindConfigurationsInFolder(AbstractUserContext userContext, string folderId, ElementType[] elementTypes)
        {
            return Invoke("FindConfigurationsInFolder", s => s.FindConfigurationsInFolder(userContext, folderId, elementTypes));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.SearchFilters
{
    /// <summary>Entity filter (named by type) that keeps reports with subtotals or groupings.</summary>
    public class ReportWithSubTotalsOrGroupingFilter
    {
    }

    /// <summary>Entity filter (named by type) that keeps reports with a matrix.</summary>
    public class ReportWithMatrixElementTypeFilter
    {
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Logging
{
    /// <summary>One entry of the server's log.</summary>
    public class LogEntry
    {
    }

    public interface ILoggingServiceContract
    {
    }

    public class LoggingServiceClient : ServiceClientBase<ILoggingServiceContract>
    {
    }
}

namespace Decisions.ApplicationStore.Service.AppStore
{
    using DecisionsFramework.ServiceLayer.Services.KnowledgeBase;

    /// <summary>An application offered in the application store.</summary>
    public class ApplicationStoreDataResult
    {
        public string ApplicationName { get; set; }
        public string FolderId { get; set; }
        public ApplicationStoreFeature[] Features { get; set; }
    }

    public class ApplicationStoreFeature
    {
    }

    /// <summary>A document (screenshot, video, white paper) of an application.</summary>
    public class ApplicationStoreDocumentData
    {
        public string DocumentId { get; set; }
        /// <summary>The file's extension (png, wmv, pdf).</summary>
        public string DocumentType { get; set; }
        public string FolderId { get; set; }
    }

    public interface IApplicationStoreServiceContract
    {
        ApplicationStoreDataResult[] GetAllApplicationStoreItemsWithIcons(AbstractUserContext userContext);
        ApplicationStoreDocumentData[] GetAllDocumentsByApplicationFolderId(AbstractUserContext userContext, string folderId);
        KnowledgeBaseResult[] GetAllArticlesByApplicationFolderId(AbstractUserContext userContext, string folderId);
        void SendRequestDemoEmail(AbstractUserContext userContext, string emailAddress, string applicationName, string comments);
    }

    public class ApplicationStoreServiceClient : ServiceClientBase<IApplicationStoreServiceContract>
    {
        public ApplicationStoreDataResult[] GetAllApplicationStoreItemsWithIcons(AbstractUserContext userContext)
        {
            return Invoke("GetAllApplicationStoreItemsWithIcons", s => s.GetAllApplicationStoreItemsWithIcons(userContext));
        }

        public ApplicationStoreDocumentData[] GetAllDocumentsByApplicationFolderId(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetAllDocumentsByApplicationFolderId", s => s.GetAllDocumentsByApplicationFolderId(userContext, folderId));
        }

        public KnowledgeBaseResult[] GetAllArticlesByApplicationFolderId(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetAllArticlesByApplicationFolderId", s => s.GetAllArticlesByApplicationFolderId(userContext, folderId));
        }

        public void SendRequestDemoEmail(AbstractUserContext userContext, string emailAddress, string applicationName, string comments)
        {
            Invoke("SendRequestDemoEmail", s => s.SendRequestDemoEmail(userContext, emailAddress, applicationName, comments));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Assignments
{
    /// <summary>A piece of work assigned to accounts (names in AllAssignments, comma separated).</summary>
    public class Assignment
    {
        public string EntityName { get; set; }
        public string AllAssignments { get; set; }
    }

    public partial interface IAssignmentServiceContract
    {
        Assignment[] GetAssignmentsInFolderByAssignmentState(AbstractUserContext userContext, string folderId, string assignmentState);
    }

    public partial class AssignmentServiceClient
    {
        public Assignment[] GetAssignmentsInFolderByAssignmentState(AbstractUserContext userContext, string folderId, string assignmentState)
        {
            return Invoke("GetAssignmentsInFolderByAssignmentState", s => s.GetAssignmentsInFolderByAssignmentState(userContext, folderId, assignmentState));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    using DecisionsFramework.ServiceLayer.Services.ContextData;

    /// <summary>A short view of an entity in a folder: its type, who it is assigned to, and its data.</summary>
    public class FolderEntitySummaryData
    {
        public string EntityFullTypeName { get; set; }
        /// <summary>Names of the accounts, comma separated.</summary>
        public string AssignedTo { get; set; }
        public DataPair EntityData { get; set; }
    }

    public partial interface IFolderServiceContract
    {
        FolderEntitySummaryData[] GetFolderEntitySummaries(AbstractUserContext userContext, string folderId);
    }

    public partial class FolderServiceClient
    {
        public FolderEntitySummaryData[] GetFolderEntitySummaries(AbstractUserContext userContext, string folderId)
        {
            return Invoke("GetFolderEntitySummaries", s => s.GetFolderEntitySummaries(userContext, folderId));
        }
    }
}
