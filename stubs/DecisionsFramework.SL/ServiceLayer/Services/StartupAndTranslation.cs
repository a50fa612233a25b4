// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the messages the server sends to
// the portal's start-up dialog and translation service (through ClientEventsHandler buses), the start-up popup
// page, and the AssignmentService operation the start-up dialog calls; the client reaches the implementation
// registered with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.Assignments
{
    /// <summary>Tells an open start-up dialog to check whether start-up assignments are left.</summary>
    public partial class RefreshStartupDialogEvent
    {
    }

    public partial interface IAssignmentServiceContract
    {
        Assignment[] GetMyStartupAssignments(AbstractUserContext userContext);
    }

    public partial class AssignmentServiceClient
    {
        /// <summary>The current user's assignments that must be done at start-up.</summary>
        public Assignment[] GetMyStartupAssignments(AbstractUserContext userContext)
        {
            return Invoke("GetMyStartupAssignments", s => s.GetMyStartupAssignments(userContext));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    /// <summary>A folder page shown in a popup window (the start-up dialog).</summary>
    public partial class PopUpFolderPage
    {
        public string FolderID { get; set; }
        public string PageName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Translation
{
    /// <summary>The translations of a language were changed on the server.</summary>
    public partial class LanguageTranslationChangedEvent
    {
        public string Language { get; set; }
    }

    /// <summary>An account's language was changed on the server.</summary>
    public partial class AccountLanguageChangedEvent
    {
        public string AccountName { get; set; }
        public string Language { get; set; }
    }
}
