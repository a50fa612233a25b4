/*
 * Extends an entity picker tree with an extra "User Defined Types" root folder whose children come
 * from the supplied type-to-string dictionary. GetSubFolders and GetPickableItems route by folder
 * id. The root id yields the typed folders but no items. Each typed folder yields no subfolders
 * and lists the entities fetched for its type. Any other id goes to the base model. The typed
 * folders are built once on first use and cached, so later changes to the dictionary are not
 * picked up.
 */
using NorbeTix.UI.Tree;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Controls
{
    public class DecisionsTypeTreeModel : EntityTreeModel
    {
        private const string USER_DEFINED_TYPES_FOLDER_ID = "USER_DEFINED_TYPES_91C87B97-809B-4C20-B644-2E8EADA689DD";
        private Dictionary<EntityTypeInfo, string> userDefinedTypeFolders;
        /// <summary>
        /// Filled lazily by GetUserDefinedTypesPickerFolders and stays null until the first lookup.
        /// </summary>
        private TypedPickerFolder[] decisionsTypeFolders;

        public DecisionsTypeTreeModel(string folderId, EntityPickerDataLoader dataLoader, Dictionary<EntityTypeInfo, string> userDefinedTypeFolders)
          : base(folderId, dataLoader)
        {
            this.userDefinedTypeFolders = userDefinedTypeFolders;
        }

        public DecisionsTypeTreeModel(EntityPickerDataLoader dataLoader, Dictionary<EntityTypeInfo, string> userDefinedTypeFolders) : base(dataLoader)
        {
            this.userDefinedTypeFolders = userDefinedTypeFolders;
        }

        protected override IEnumerable<PickerFolder> GetRootFolders()
        {
            return
                base.GetRootFolders().Concat(
                    new[] { new PickerFolder(USER_DEFINED_TYPES_FOLDER_ID, "User Defined Types", true, true) { Order = 6 } });
        }

        protected override PickerFolder[] GetSubFolders(string folderId)
        {
            if (folderId == USER_DEFINED_TYPES_FOLDER_ID)
                return GetUserDefinedTypesPickerFolders();
            else if (IsDecisionsTypePickerFolder(folderId))
                return null;
            return base.GetSubFolders(folderId);
        }

        protected override ISilverNodeModel CreateFolderNode(PickerFolder pickerFolder)
        {
            // Every folder, typed or not, gets this same node type, which receives the dictionary
            // and the data loader.
            return new DecisionsTypeFolderNodeModel(pickerFolder.Id, pickerFolder.DisplayName, dataLoader, userDefinedTypeFolders, pickerFolder.IsExpanded);
        }

        protected override EntityHeaderData[] GetPickableItems(string folderId)
        {
            if (folderId == USER_DEFINED_TYPES_FOLDER_ID)
                return null;

            if (IsDecisionsTypePickerFolder(folderId))
            {
                EntityTypeInfo entityType = GetEntityTypeOfDecisionsTypeFolder(folderId);
                // If no typed folder matches, the id falls through to the base lookup.
                if (entityType != null)
                    return NormalizeEntityHeaders(dataLoader.FetchEntitiesOfType(entityType));
            }

            return base.GetPickableItems(folderId);
        }

        private TypedPickerFolder[] GetUserDefinedTypesPickerFolders()
        {
            if (decisionsTypeFolders == null)
            {
                var folders = new List<TypedPickerFolder>();
                foreach (var folder in userDefinedTypeFolders)
                {
                    folders.Add(new TypedPickerFolder(folder.Key, folder.Value));
                }
                decisionsTypeFolders = folders.ToArray();
            }
            return decisionsTypeFolders;
        }

        private EntityTypeInfo GetEntityTypeOfDecisionsTypeFolder(string folderId)
        {
            // This is a linear search over the cached array, and with duplicate ids the first
            // match wins.
            TypedPickerFolder typedFolder = GetUserDefinedTypesPickerFolders().FirstOrDefault(folder => folder.Id == folderId);
            return typedFolder != null ? typedFolder.EntityType : null;
        }
        private bool IsDecisionsTypePickerFolder(string folderId)
        {
            return GetUserDefinedTypesPickerFolders().Any(typedFolder => typedFolder.Id == folderId);
        }
    }
}
