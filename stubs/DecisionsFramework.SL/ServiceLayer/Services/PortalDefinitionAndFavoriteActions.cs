// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): further server action types that
// part 012's handlers test for: rule and truth-table editing, public pages, themes, the database integration
// definitions and the folder favorites. Data classes; only what the handlers read.
using DecisionsFramework.ServiceLayer.Actions;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class EditRuleAction : RegistrationElementAction { }
    public partial class EditTruthTableAction : RegistrationElementAction { }
    public partial class CreatePublicPage : BaseActionType { }
}

namespace DecisionsFramework.ServiceLayer.Services.Theme
{
    public partial class CreateThemeAction : BaseActionType
    {
        public string FolderID { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.Actions
{
    public partial class CreateDatabaseAction : BaseActionType { }
    public partial class CreateTableDefininion : BaseActionType { }
    public partial class EditTableDefininion : BaseActionType { }
    public partial class CreateViewDefininion : BaseActionType { }
    public partial class EditViewDefininion : BaseActionType { }
    public partial class CreateQueryDefininion : BaseActionType { }
    public partial class EditQueryDefinition : BaseActionType { }
    public partial class CreateProcedureDefininion : BaseActionType { }
    public partial class EditProcedureDefinition : BaseActionType { }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class AddToFavorites : BaseActionType { }
    public partial class RemoveFromFavorites : BaseActionType { }
    public partial class EditFavorite : BaseActionType { }
}
