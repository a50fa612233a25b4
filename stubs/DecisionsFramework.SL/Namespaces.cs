// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): namespaces of the framework
// that client files import without using any type from them. A namespace exists only through a type, so
// each gets an internal marker; nothing else is offered from them.
namespace DecisionsFramework.Localize { internal static class NamespaceMarker { } }
namespace DecisionsFramework.Serialization { internal static class NamespaceMarker { } }
namespace DecisionsFramework.Design.ViewModel { internal static class NamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.CoreSteps.Global.ObtainList { internal static class NamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.CoreSteps.Include { internal static class NamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.CoreSteps.Subflow { internal static class NamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Preferences { internal static class NamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Actions.FileStore { internal static class NamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Action { internal static class NamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Data.DataSource { internal static class NamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Navigation { internal static class NamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Notifications { internal static class NamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Utility { internal static class NamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Versioning { internal static class NamespaceMarker { } }
namespace DecisionsFramework.Utilities.Extenders { internal static class NamespaceMarker { } }
namespace DecisionsFramework.Utilities.Security { internal static class NamespaceMarker { } }
// The maker's client namespace outside DecisionsFramework.*, imported by the application class.
namespace Decisions.Client { internal static class NamespaceMarker { } }
