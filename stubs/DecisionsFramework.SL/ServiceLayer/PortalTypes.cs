// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): further framework types the portal
// (012) uses: server-instance states, install types, the impersonating user context, web pages, notification
// messages, translations (with the
// TranslationService client, which reaches the implementation registered with ServiceClientFactory; no server
// here), the service catalog's change event and the framework's service fault. Data classes and enums; only the
// members 012 uses.
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.ServerManagement
{
    /// <summary>The state of a server instance while it is started or stopped.</summary>
    public enum InstanceStatus
    {
        Starting,
        Running,
        Stopped
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceManagement
{
    /// <summary>What an uploaded service package installs.</summary>
    public enum InstallType
    {
        Service,
        Silverlight,
        Web,
        WebPages,
        InternalProvider
    }
}

namespace DecisionsFramework.ServiceLayer.Utilities
{
    /// <summary>How an impersonated user is identified.</summary>
    public enum UserIdentifierType
    {
        Account
    }

    /// <summary>A user context acting as another user; the real user's context is kept to return to.</summary>
    public partial class ImpersonateUserContext : AbstractUserContext
    {
        public UserIdentifierType Type { get; set; }
        public string Identifier { get; set; }
        public AbstractUserContext RealUserContext { get; set; }
    }

    /// <summary>The detail of a fault the framework's services send.</summary>
    public partial class FrameworkFault
    {
        public int ErrorCode { get; set; }
        public string Message { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Translation
{
    /// <summary>A text and its translation into the user's language.</summary>
    public partial class TranslationData
    {
        public string FromString { get; set; }
        public string TranslatedString { get; set; }
        public bool NotTranslated { get; set; }
    }

    public partial interface ITranslationServiceContract
    {
        TranslationData[] GetMyTranslations(AbstractUserContext userContext);
        void NeedsTranslation(AbstractUserContext userContext, string[] texts);
    }

    public partial class TranslationServiceClient : ServiceClientBase<ITranslationServiceContract>
    {
        /// <summary>The translations into the signed-in user's language.</summary>
        public TranslationData[] GetMyTranslations(AbstractUserContext userContext)
        {
            return Invoke("GetMyTranslations", s => s.GetMyTranslations(userContext));
        }

        /// <summary>Reports texts that have no translation yet.</summary>
        public void NeedsTranslation(AbstractUserContext userContext, string[] texts)
        {
            Invoke("NeedsTranslation", s => s.NeedsTranslation(userContext, texts));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceCatalog
{
    /// <summary>Raised to clients when the service catalog changes.</summary>
    public partial class ServiceCatalogChangedEvent
    {
        /// <summary>The client event id the portal registers its catalog bus under.</summary>
        public const string EventId = "ServiceCatalogChangedEvent";
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>A folder view page that shows a web page.</summary>
    public partial class WebPageViewData : ViewPageData
    {
        public string WebPageID { get; set; }
        public string Url { get; set; }
        /// <summary>True when Url is relative to the site that hosts the portal.</summary>
        public bool RelativeToWebHost { get; set; }
    }

    /// <summary>A portal page as an entity (its type name asks the server for a page's actions).</summary>
    public partial class PageData
    {
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Notifications
{
    /// <summary>The kind of a notification message; its name picks the message's themed image.</summary>
    public enum NotificationMessageType
    {
        Error
    }

    public partial class NotificationMessage
    {
        public string From { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public NotificationMessageType NotificationMessageType { get; set; }
    }
}
