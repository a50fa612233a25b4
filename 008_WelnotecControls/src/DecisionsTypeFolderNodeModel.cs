/*
 * A folder node whose children come from a DecisionsTypeTreeModel scoped to folderId. It shares
 * the given loader and a map from EntityTypeInfo to strings for user-defined type folders.
 */
using System.Collections.Generic;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Controls
{
    public class DecisionsTypeFolderNodeModel : BaseFolderNodeModel<DecisionsTypeTreeModel>
    {
        public DecisionsTypeFolderNodeModel(string folderId, string folderName, EntityPickerDataLoader data, Dictionary<EntityTypeInfo, string> userDefinedTypeFoldersInfo, bool expand = false)
            : base(folderName, new DecisionsTypeTreeModel(folderId,data, userDefinedTypeFoldersInfo), expand)
        {
        }
    }
}
