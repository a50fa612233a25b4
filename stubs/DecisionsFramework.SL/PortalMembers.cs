// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): members of the framework's data
// classes that part 012 (the portal) reads: portal settings, the user's portal set-up, folder views, accounts,
// pages, service catalog items, hints, print contexts, action headers and element context information. Data
// classes holding what the server fills in.
using System;

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public partial class PortalSettings
    {
        public string DefaultFolderId { get; set; }
        public string PinnedFolderId { get; set; }
        public string NavigateDefaultPageId { get; set; }
        public string NavigateDefaultPageName { get; set; }
        public bool? ShowBrowseView { get; set; }
        public bool ShowHomeFolder { get; set; }
        public int InlineSearchResultLimit { get; set; }
        public string ProductTitle { get; set; }
        public bool ShowFolderTreeAtStartup { get; set; }
        public bool ShowFoldersInSubMenu { get; set; }
        public bool ShowSloganInShadow { get; set; }
        /// <summary>The folder whose flows the workflow catalog lists at its root.</summary>
        public string RootWorkflowCatalogItems { get; set; }
    }

    public partial class UserPortalSetupInfo
    {
        public PortalSettings PortalSettings { get; set; }
        public string InstanceName { get; set; }
        public DecisionsFramework.ServiceLayer.Services.Folder.EntityIdentifier[] AccountsCanImpersonate { get; set; }
        public bool CanUseInlinePageDesigner { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class FolderViewData
    {
        public bool IsFavorite { get; set; }
        public bool IsPinned { get; set; }
        public bool ShowInTree { get; set; }
        public bool AlwaysOpenInNewWindow { get; set; }
        public bool ShowAlternateViews { get; set; }
    }

    public partial class SilverlightPortalPage
    {
        public string ConfigurationStorageID { get; set; }
        public string ViewPageID { get; set; }
        public long TimeStamp { get; set; }
    }

    public partial class ViewPageData
    {
        public int Order { get; set; }
    }

    public partial class FolderForTree
    {
        public string Alias { get; set; }
        public SubMenuBehavior SubMenuBehavior { get; set; }
        public string SubMenuGroupName { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsPinned { get; set; }
    }

    /// <summary>Id and type name of a search result, as the tagging service takes them.</summary>
    public partial class PlatformEntityData
    {
        public string Id { get; set; }
        public string Type { get; set; }
    }

    public partial class Folder
    {
        public string ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public partial class Account
    {
        public bool CanUsePortal { get; set; }
        public string HomeFolderID { get; set; }
        public string DefaultFolderId { get; set; }
        public string LanguageName { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceCatalog
{
    public partial class ServiceCatalogItem
    {
        public double ServiceCost { get; set; }
        public bool IsCostAproximate { get; set; }
        public int ExpectedDaysToComplete { get; set; }
        public bool CanSuggestToUser { get; set; }
        public ChargeModel ChargeModel { get; set; }
    }

    /// <summary>How a service catalog item is charged.</summary>
    public enum ChargeModel
    {
        FixedCost
    }
}

namespace DecisionsFramework.Design.Hints
{
    public partial class AbstractHintData
    {
        public string HintID { get; set; }
        public string Hint { get; set; }
        public int HintOrder { get; set; }
    }
}

namespace DecisionsFramework.Design.Page
{
    public partial class PrintContext
    {
        public string FolderId { get; set; }
        public string RegistrationId { get; set; }
        public PrintContextType ExportType { get; set; }
    }

    /// <summary>The format a print context is exported to.</summary>
    public enum PrintContextType
    {
        HTML,
        PDF,
        Excel,
        CSV
    }
}

namespace DecisionsFramework.ServiceLayer.Actions
{
    public partial class ActionHeader
    {
        /// <summary>Short names the server sends: the action's name and type name.</summary>
        public string Nm { get; set; }
        public string Tp { get; set; }
        /// <summary>Flag characters; a leading '1' marks the default action.</summary>
        public string Flg { get; set; }
        public bool IsGetFileAction { get; set; }
    }

    public partial class BaseActionType
    {
        public string Description { get; set; }
    }

    public partial class NavigateToFolderAction
    {
        public string PageName { get; set; }
        public DecisionsFramework.ServiceLayer.Services.ContextData.DataPair[] PageParameters { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Actions.Common
{
    public partial class SimpleEmail
    {
        public DecisionsFramework.Data.DataTypes.FileData[] Attachments { get; set; }
    }
}

namespace DecisionsFramework.Design.DataStructure
{
    public partial class DefinedDataStructure
    {
        public bool GenerateEntityServiceFor { get; set; }
        public bool AddAction { get; set; }
        public bool EditAction { get; set; }
        public bool DeleteAction { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementContextInfo
    {
        public string Name { get; set; }
        public string FolderId { get; set; }
    }
}

namespace DecisionsFramework.Design.Properties.Attributes
{
    public partial class EntityPickerSettings
    {
        /// <summary>The actions offered on the picked entity.</summary>
        public DecisionsFramework.ServiceLayer.Actions.BaseActionType[] Actions { get; set; }
    }
}
