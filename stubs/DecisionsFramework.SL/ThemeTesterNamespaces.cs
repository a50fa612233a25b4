// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): framework namespaces that the
// theme tester (014) imports. A namespace exists only through a type, so each gets an internal marker.
namespace Decisions.Repositories.ForScheduledActions { internal static class ThemeTesterNamespaceMarker { } }
namespace DecisionsFramework.Design.Flow.CoreSteps.SubFlow { internal static class ThemeTesterNamespaceMarker { } }
