/*
 * Concrete picker tree model that maps folder ids to loader calls. The All virtual folder lists
 * the top-level folders, Recent and Favorites list their stored entities with no subfolders, and
 * any other id loads that folder's real child folders and entities. Each child level is a
 * FolderNodeModel built from the same loader.
 */
using System.Collections.Generic;
using NorbeTix.UI.Tree;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls
{
    public class EntityTreeModel : AbstractEntityPickerTreeModel
    {
        public EntityTreeModel(EntityPickerDataLoader data)
            : base(data)
        {
        }

        public EntityTreeModel(string folderId, EntityPickerDataLoader data)
            : base(folderId, data)
        {
        }

        protected override PickerFolder[] GetSubFolders(string folderId)
        {
            FolderForTree[] folders = null;

            switch (folderId)
            {
                // Under All the children are the loader's root folders; Recent and Favorites have
                // no subfolders.
                case (ALL_FOLDERS_ID):
                    folders = this.dataLoader.FetchRootFolders();
                    break;

                case (RECENT_FOLDER_ID):
                case (FAVORITES_FOLDER_ID):
                    break;

                default:
                    folders = this.dataLoader.FetchSubFolders(folderId);
                    break;
            }

            if (ArrayUtilities.IsEmpty(folders)) return new PickerFolder[0];

            var list = new List<PickerFolder>();
            foreach (var folder in NormalizeFolders(folders) ?? new FolderForTree[0])
            {
                // No display name is passed here, unlike the bracketed labels GetRootFolders
                // assigns.
                list.Add(new PickerFolder(folder, null, false));
            }

            return list.ToArray();
        }

        protected override ISilverNodeModel CreateFolderNode(PickerFolder pickerFolder)
        {
            // The note is the item count for Recent and Favorites and null for other folders.
            return new FolderNodeModel(pickerFolder.Id, pickerFolder.DisplayName, this.dataLoader, pickerFolder.IsExpanded)
            {
                Note = GetTheNoteForFolder(pickerFolder.Id)
            };
        }

        protected override BasePickableEntityNodeModel<ISilverTreeModel> CreatePickableNode(EntityHeaderData entityHeader, bool isFavorite = false, string overrideName = null)
        {
            // An entity can be marked as a favorite only when the Favorites folder is enabled in
            // the settings.
            return new PickableEntityNodeModel(entityHeader, overrideName, isFavorite)
            {
                CanBeFavorite = this.dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Favorites)
            };
        }

        protected override EntityHeaderData[] GetPickableItems(string folderId)
        {
            EntityHeaderData[] entityInformations = null;

            switch (folderId)
            {
                // The All folder holds only folders; its null result becomes an empty list in
                // InitializeAsync.
                case (ALL_FOLDERS_ID):
                    break;

                case (RECENT_FOLDER_ID):
                    entityInformations = RecentPickedItems;
                    break;

                case (FAVORITES_FOLDER_ID):
                    entityInformations = FavoriteItems;
                    break;

                default:
                    // Entities of real folders get the same filtering and name ordering as Recent
                    // and Favorites.
                    entityInformations = NormalizeEntityHeaders(dataLoader.FetchEntities(folderId));
                    break;
            }

            return entityInformations;
        }
    }
}
