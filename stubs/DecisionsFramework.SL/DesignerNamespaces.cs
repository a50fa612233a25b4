// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): namespaces of the framework
// that files of part 010 import without using any type from them. A namespace exists only through a type, so
// each gets an internal marker; nothing else is offered from them.
namespace DecisionsFramework.Types { internal static class DesignerNamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Folders { internal static class DesignerNamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.AdministrativeTools.JobRunner { internal static class DesignerNamespaceMarker { } }
namespace DecisionsFramework.Utilities.Data.Providers { internal static class DesignerNamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.ProcessData { internal static class DesignerNamespaceMarker { } }
namespace DecisionsFramework.ServiceLayer.Services.Context { internal static class DesignerNamespaceMarker { } }
namespace DecisionsFramework.Design.Report.EntityDesign { internal static class DesignerNamespaceMarker { } }
namespace DecisionsFramework.SL.Workers { internal static class DesignerNamespaceMarker { } }
namespace DecisionsFramework.Design.Text.CellMerge { internal static class DesignerNamespaceMarker { } }
