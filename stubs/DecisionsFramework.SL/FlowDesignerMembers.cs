// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): members of framework types
// that the flow designer (part 010, folder Flows) reads. Data classes only hold their values; the service
// operations reach the implementation registered with ServiceClientFactory (no server here).
using System;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Design
{
    public partial class DesignerSettings
    {
        public bool AutoShowQuickAdd { get; set; }
        public bool AutoShowRightClickMenu { get; set; }
        public bool ShowSelectionLayer { get; set; }
        public int ShowFlowQuickAddMaxStepsCount { get; set; }
        public string ProductNameToShowInDesigners { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow
{
    public partial class StepDisplayData
    {
        public string StepType { get; set; }
    }

    public partial class StepCreationInfo
    {
        public string AnchorDataPath { get; set; }
    }

    public partial class PreviousStepInformation
    {
        public string StepId { get; set; }
        public string StepName { get; set; }
        public string OutboundPath { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.StepImplementations
{
    public partial class InvokeMethodStepCreationInfo
    {
        public DataPair[] Params { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Mapping
{
    public partial class OutcomeScenarioData
    {
        public string ExitPointName { get; set; }
    }

    public partial class DataDescription
    {
        public bool HasReadableSubElements { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Debugging
{
    public partial class FlowPausedEvent
    {
        /// <summary>Id of the context that holds the paused flow's data for editing.</summary>
        public string ContextId { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Debugging.Events
{
    public partial class Outcome
    {
        public string OutcomeData { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial class FlowExecutionStateInstruction
    {
        public string FlowTrackingId { get; set; }
    }
}

namespace DecisionsFramework.Design.Hints.Flow
{
    public partial class FlowHintContext
    {
        public string FlowSessionId { get; set; }
    }

    public partial class FlowStepActionButtonHintData { public string FlowStepId { get; set; } }
    public partial class FlowStepCenterHintData { public string FlowStepId { get; set; } }
    public partial class FlowStepPathsHintData { public string FlowStepId { get; set; } }
    public partial class FlowStepValidationHintData { public string FlowStepId { get; set; } }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementRegistration
    {
        public string Name { get; set; }
        public string EntityFolderID { get; set; }
        public string HistoryFolderID { get; set; }
        /// <summary>The kinds the element is marked with besides its own type (an agent flow, a service).</summary>
        public ElementType[] ElementAttribute { get; set; }
    }

    public partial interface IConfigurationStorageServiceContract
    {
        string CreateForm(AbstractUserContext userContext, string folderId, string formName);
    }

    public partial class ConfigurationStorageServiceClient
    {
        public string CreateForm(AbstractUserContext userContext, string folderId, string formName)
        {
            return Invoke("CreateForm", s => s.CreateForm(userContext, folderId, formName));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class FavoriteReturn
    {
        public bool IsPinned { get; set; }
        public DecisionsFramework.ServiceLayer.Services.FavoriteReferenceType TypeOfFavorite { get; set; }
    }

    /// <summary>Published on the favorites bus when the user adds an entity to the favorites.</summary>
    public partial class FavoriteEntityAdded
    {
        public FavoriteReturn Entity { get; set; }
    }

    /// <summary>Published on the favorites bus when the user removes an entity from the favorites.</summary>
    public partial class FavoriteEntityRemoved
    {
        public FavoriteReturn Entity { get; set; }
    }

    public partial interface IFolderServiceContract
    {
        Folder GetFolderByParentIDAndName(AbstractUserContext userContext, string parentFolderId, string name);
    }

    public partial class FolderServiceClient
    {
        public Folder GetFolderByParentIDAndName(AbstractUserContext userContext, string parentFolderId, string name)
        {
            return Invoke("GetFolderByParentIDAndName", s => s.GetFolderByParentIDAndName(userContext, parentFolderId, name));
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Image
{
    public partial class ImageInfo
    {
        public ImageInfoType ImageType { get; set; }
        public byte[] RawData { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public partial class PortalSettings
    {
        public bool ShowSpinnerForFlowRuntime { get; set; }
    }
}

namespace DecisionsFramework
{
    public static partial class StringUtils
    {
        /// <summary>
        /// Splits a name at each capital that follows a lower-case letter (or a digit, unless splitAfterDigits
        /// is false): "FromSteps" gives "From Steps", "Step2Go" gives "Step2 Go" (or "Step2Go").
        /// </summary>
        public static string SplitCamelCaseString(this string value, bool splitAfterDigits = true)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return System.Text.RegularExpressions.Regex.Replace(value, splitAfterDigits ? "(?<=[a-z0-9])(?=[A-Z])" : "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}

namespace DecisionsFramework.Utilities.Messaging
{
    public static partial class NotificationBusExtenders
    {
        /// <summary>Listens on the synchronization context that is current when the listener is added.</summary>
        public static string AddListener<T>(this INotificationBus bus, Action<T> callback)
        {
            return bus.AddListener(callback, MessageThreadOption.SyncronizationContext);
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.SearchFilters
{
    /// <summary>Search filter that keeps the element registrations a flow can use as steps (named by its type name).</summary>
    public partial class FlowStepElementTypeFilter { }
}

// Namespaces of the framework that files of part 010 (Flows) import without using any type from them.
namespace DecisionsFramework.Design.Hints.Shared { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.CoreSteps.Connectors { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.CoreSteps.Decision { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.CoreSteps.Link { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.Execution { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.Service.StepFactories { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.Design.ProcessFocusedExperience { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Actions.ContextActions { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Actions.Folder { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.Data { internal static class FlowDesignerNamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Persistence.Remote.Shared { internal static class FlowDesignerNamespaceMarker { } }

namespace DecisionsFramework.SL
{
    public static partial class DelegateDispatchExtenders
    {
        /// <summary>Raises the event on the UI thread and waits for its handlers; nothing happens when no one listens.</summary>
        public static void Send<T1, T2>(this Action<T1, T2> handler, T1 arg1, T2 arg2)
        {
            if (handler != null) SilverDispatcher.Send(handler, arg1, arg2);
        }
    }
}
