// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the settings an entity
// picker runs with, and the registry of default settings per entity type. The framework fills the
// registry from its type attributes; here every type gets the plain defaults below.
using System;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace DecisionsFramework.Design.Properties.Attributes
{
    /// <summary>Branches a picker tree can show at its root.</summary>
    [Flags]
    public enum PickerFolders
    {
        None = 0,
        Favorites = 1,
        Recents = 2,
        Parent = 4,
        Current = 8,
        Root = 16,
        Shared = 32,
        All = 64
    }

    public enum PickerEntityVisibility
    {
        AllEntities,
        HidePrivateEntities
    }

    public enum PickerFolderVisibility
    {
        HidePrivateFolders,
        DisplayHiddenFolders,
        FoldersOnly,
        OnlyEntity
    }

    public partial class EntityPickerSettings
    {
        public string Title { get; set; }
        public string RootFolderId { get; set; }
        public string CurrentFolderId { get; set; }
        public string PickedEntityId { get; set; }
        /// <summary>With no RootFolderId, the root is the id of RootSystemFolder.</summary>
        public bool UseSystemFolderAsRoot { get; set; }
        public SystemFolder RootSystemFolder { get; set; }
        public PickerFolders ShowFolders { get; set; }
        public PickerFolders ExpandFolders { get; set; }
        public PickerEntityVisibility EntityVisibility { get; set; }
        public PickerFolderVisibility FolderVisibility { get; set; }
    }

    public static class EntityPickerSettingsRegistry
    {
        /// <summary>
        /// A new settings object for the type, which the caller may change freely.
        /// </summary>
        public static EntityPickerSettings GetDefault(string entityTypeName)
        {
            return new EntityPickerSettings()
            {
                ShowFolders = PickerFolders.Favorites | PickerFolders.Recents | PickerFolders.Current | PickerFolders.All,
                ExpandFolders = PickerFolders.None,
                EntityVisibility = PickerEntityVisibility.HidePrivateEntities,
                FolderVisibility = PickerFolderVisibility.HidePrivateFolders
            };
        }

        /// <summary>
        /// The defaults of the single picked type (or the general ones for several types), with every
        /// value the custom settings set laid over them: texts that aren't empty, folder sets that
        /// aren't None, the visibilities and the system root choice.
        /// </summary>
        public static EntityPickerSettings MergeWithDefault(EntityTypeInfo[] types, EntityPickerSettings custom)
        {
            string typeName = types != null && types.Length == 1 ? types[0].EntityTypeName : null;
            EntityPickerSettings merged = GetDefault(typeName);
            if (custom == null)
                return merged;

            if (!string.IsNullOrEmpty(custom.Title)) merged.Title = custom.Title;
            if (!string.IsNullOrEmpty(custom.RootFolderId)) merged.RootFolderId = custom.RootFolderId;
            if (!string.IsNullOrEmpty(custom.CurrentFolderId)) merged.CurrentFolderId = custom.CurrentFolderId;
            if (!string.IsNullOrEmpty(custom.PickedEntityId)) merged.PickedEntityId = custom.PickedEntityId;
            if (custom.ShowFolders != PickerFolders.None) merged.ShowFolders = custom.ShowFolders;
            if (custom.ExpandFolders != PickerFolders.None) merged.ExpandFolders = custom.ExpandFolders;
            if (custom.UseSystemFolderAsRoot)
            {
                merged.UseSystemFolderAsRoot = true;
                merged.RootSystemFolder = custom.RootSystemFolder;
            }
            merged.EntityVisibility = custom.EntityVisibility;
            merged.FolderVisibility = custom.FolderVisibility;
            return merged;
        }
    }

    /// <summary>How an array property is edited: a list with buttons or a list of links.</summary>
    public enum ArrayEditorType
    {
        ButtonList,
        LinkList
    }
}
