// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the remaining server action
// types that part 012's action handlers only test for (page, cells merge preview, relations, service generation,
// import). Data classes; only what the handlers read.
using DecisionsFramework.ServiceLayer.Actions;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class PreviewCellsMergeAction : RegistrationElementAction { }
    public partial class PreviewCellsMergeAsHTMLAction : RegistrationElementAction { }
    public partial class ShowPageAction : BaseActionType { }
}

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public partial class ShowInlineDesignerAction : BaseActionType { }
}

namespace DecisionsFramework.ServiceLayer.Services.Relations
{
    /// <summary>Shows the entities related to the one the action runs on (the server fills Relations in).</summary>
    public partial class ViewRelationsAction : BaseActionType
    {
        public global::DecisionsFramework.Data.ORMapper.EntityHeaderData[] Relations { get; set; }
    }
}

namespace DecisionsFramework.Design.DataStructure
{
    public partial class GenerateServiceAction : BaseActionType { }
}

namespace DecisionsFramework.ServiceLayer.Services.ImportExport
{
    public partial class ImportEntitiesAction : BaseActionType { }
}
