// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): data the folder service and
// the report layout hand to the report grid of part 008 (data only, the members it reads).
using DecisionsFramework.ServiceLayer.Actions;

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    /// <summary>One entity named by its type and id, e.g. for the actions common to several rows.</summary>
    public class EntityTypeAndId
    {
        public string EntityId { get; set; }
        public string EntityTypeName { get; set; }
    }

    /// <summary>An entity's description with the action headers offered on it.</summary>
    public class EntityDescriptionAndActions
    {
        public string Description { get; set; }
        public ActionHeader[] ActionHeaders { get; set; }
    }
}

namespace DecisionsFramework.Design.Report
{
    /// <summary>How the group headers of one grouping level look.</summary>
    public class ReportGroupLevelInfo
    {
        public int IndentationLevel { get; set; }
        public int FontSize { get; set; }
    }
}
