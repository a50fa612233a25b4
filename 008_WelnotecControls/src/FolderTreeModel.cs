/*
 * Supplies the folder tree of a folder picker, in which both folders and entities are shown as
 * folder nodes. Fake folders always become plain folder nodes with a note. A real folder's header
 * is fetched through the data loader's cache, and the folder becomes a pickable node only if
 * EntityCanBePicked accepts it; if the header is missing, an exception is thrown. Each child node
 * gets its own FolderTreeModel that shares the same data loader and its caches.
 */
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;
using NorbeTix.UI.Tree;

namespace Welnotec.Controls
{
    public sealed class FolderTreeModel : AbstractEntityPickerTreeModel
    {
        public FolderTreeModel(EntityPickerDataLoader data)
            : base(data) { }

        public FolderTreeModel(string folderId, EntityPickerDataLoader data)
            : base(folderId, data) { }

        protected override PickerFolder[] GetSubFolders(string folderId)
        {
            return null;
        }

        protected override ISilverNodeModel CreateFolderNode(PickerFolder pickerFolder)
        {
            if (pickerFolder.IsFake)
            {

                return new BaseFolderNodeModel<FolderTreeModel>(pickerFolder.DisplayName, new FolderTreeModel(pickerFolder.Id, this.dataLoader), pickerFolder.IsExpanded)
                {
                    Note = GetTheNoteForFolder(pickerFolder.Id)
                };
            }
            else
            {
                // The folder id is used as an entity id here, because in this tree a real folder
                // is also an entity.
                EntityHeaderData eHD = this.dataLoader.FetchEntityHeader(pickerFolder.Id);

                if (eHD == null)
                    throw new Exception("EntityHeaderData is not found for folder with Id: " + pickerFolder.Id);

                if (this.dataLoader.EntityCanBePicked(eHD))
                    return new PickableFolderNodeModel(eHD, pickerFolder.DisplayName, this.dataLoader, pickerFolder.IsExpanded, false);
                else
                    return new BaseFolderNodeModel<FolderTreeModel>(pickerFolder.DisplayName, new FolderTreeModel(pickerFolder.Id, this.dataLoader), pickerFolder.IsExpanded)
                    {
                        Note = GetTheNoteForFolder(pickerFolder.Id)
                    };
            }
        }

        protected override EntityHeaderData[] GetPickableItems(string folderId)
        {
            // The special ids map to the favorites list, to the null-folder query (all folders)
            // and to the recent items; any other id lists the entities inside that folder.
            if (folderId == FAVORITES_FOLDER_ID) return this.FavoriteItems;
            if (folderId == ALL_FOLDERS_ID) return NormalizeEntityHeaders(this.dataLoader.FetchEntities(null));
            if (folderId == RECENT_FOLDER_ID) return this.RecentPickedItems;


            return NormalizeEntityHeaders(this.dataLoader.FetchEntities(folderId));
        }

        protected override BasePickableEntityNodeModel<ISilverTreeModel> CreatePickableNode(EntityHeaderData entityHeader,
            bool isFavorite = false, string overrideName = null)
        {
            // Nodes built here always start collapsed.
            return new PickableFolderNodeModel(entityHeader, overrideName, dataLoader, false, isFavorite);
        }

        protected override bool IncludeEntity(EntityHeaderData entity)
        {
            bool included = false;
            if (base.IncludeEntity(entity) )
            {
                try {
                    // The entity must also resolve as a folder. A null result, which includes
                    // FetchFolder's swallowed security errors, excludes it; any other error is
                    // logged and also excludes it.
                    FolderForTree folder = this.dataLoader.FetchFolder(entity.Id);
                    if ((folder != null) && this.IncludeFolder(folder))
                        included = true;
                }
                catch (Exception e)
                {
                    log.LogError(this, e);
                    included = false;
                }
            }
            return included;
        }
    }
}
