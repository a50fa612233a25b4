/*
 * Tree node and picker models for choosing folders and entities. The root node classes wrap an
 * EntityTreeModel or FolderTreeModel around an EntityPickerDataLoader, which is either passed in
 * or built from type infos, filter names and picker settings. FolderPickerModel accepts only the
 * Folder type, builds a root folder tree over its base DataLoader, and resolves folder ids to
 * display names for labels. FolderNodeModel is a folder node whose entity tree is scoped to one
 * folder id.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;


namespace Welnotec.Controls
{
    public sealed class PickableEntityNodeModel : BasePickableEntityNodeModel<ISilverTreeModel>
    {
        /// <summary>
        /// Each instance gets its own new DummyTreeModel.
        /// </summary>
        public PickableEntityNodeModel(EntityHeaderData item, string overrideName = null, bool isFavorite = false)
            : base(new DummyTreeModel(), item, overrideName, isFavorite)
        {
        }
    }


    public sealed class RootEntityTreeNodeModel : SilverNodeModelBase<EntityTreeModel>
    {
        /// <summary>
        /// Passing an existing loader lets several trees work from one loader, while the other
        /// constructor builds a fresh loader from types, filters and settings.
        /// </summary>
        public RootEntityTreeNodeModel(EntityPickerDataLoader holder) : base(new EntityTreeModel(holder))
        {
        }
        public RootEntityTreeNodeModel(EntityTypeInfo[] types, string[] filterNames, DecisionsFramework.Design.Properties.Attributes.EntityPickerSettings settings) : base(new EntityTreeModel(new EntityPickerDataLoader(types, filterNames, settings)))
        {

        } 
    }
    public sealed class RootFolderTreeNodeModel : SilverNodeModelBase<FolderTreeModel>
    {
        public RootFolderTreeNodeModel(EntityPickerDataLoader holder)
            : base(new FolderTreeModel(holder))
        {
        }
        public RootFolderTreeNodeModel(EntityTypeInfo[] types, string[] searchFilters,DecisionsFramework.Design.Properties.Attributes.EntityPickerSettings settings) : base(new FolderTreeModel(new EntityPickerDataLoader(types, searchFilters, settings)))
        {

        }
    }

    #region FOLDER_PICKER
    
    public class FolderPickerModel : BaseEntityPickerModel
    {
        public FolderPickerModel(EntityTypeInfo[] types, string[] filterNames, DecisionsFramework.Design.Properties.Attributes.EntityPickerSettings settings)
            : base(types, filterNames, settings)
        {
            // A single type that is not Folder throws. An empty types array passes, because Any is
            // false.
            if(types.Any(et => et.EntityTypeName != typeof(Folder).FullName))
                throw new Exception("Only Folder type is allowed for Folder Picker");
        }

        public override ISilverNodeModel RootNavigationNode
        {
            get
            {
                // Each read returns a new root node built on the base DataLoader.
                return new RootFolderTreeNodeModel(DataLoader);
            }
        }

        /// <summary>
        /// Null and empty strings give an empty label. Any other string is looked up as a folder id
        /// and yields the entity name, or "[not found]" when the lookup returns null. Non-string
        /// values fall back to ToString.
        /// </summary>
        public override string GetLabelFromValue(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is string)
            {
                if ((string)value == string.Empty)
                    return string.Empty;
                var res = NorbeTix.UI.SilverServices.FolderService.GetByID(UserContext, (string) value);
                if (res == null)
                    return "[not found]";
                return res.EntityName;
            }
            return value.ToString();
        }
    }



    #endregion

    #region ENTITY_PICKER

    public class FolderNodeModel : BaseFolderNodeModel<EntityTreeModel>
    {
        /// <summary>
        /// The EntityTreeModel is scoped to folderId and shares the caller's loader.
        /// </summary>
        public FolderNodeModel(string folderId, string folderName, EntityPickerDataLoader data, bool expand = false)
            : base(folderName, new EntityTreeModel(folderId, data), expand)
        {
        }

        internal void Refresh(string lastPickedItemId)
        {
            // The model's ReInitialize does the refresh work.
            Model.ReInitialize();
        }
    }


    #endregion
}
