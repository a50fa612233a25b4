/*
 * Wraps one entity header as a tree node that the user can pick and mark as a favorite. The
 * constructor sets the node's label from the override name, or from the entity's own name when the
 * override is null or empty. PickerItem pairs the current label with that header to make the
 * picked value. IsFavorite and CanBeFavorite raise change notifications only when their value
 * actually changes. GetFavoriteActions looks up the actions for the same header in the current UI
 * context.
 */
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System;

using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;

namespace Welnotec.Controls
{
	/// <summary>
	/// Node model for nodes that can be picked (have value)
	/// </summary>
	public class BasePickableEntityNodeModel<T> : SilverNodeModelBase<T>, IEntityPickerItemModel, ISilverNodeFavoriteModel, ISilverNodeSelectedModel
		where T : ISilverTreeModel
    {
        private bool isFavorite;
        private EntityHeaderData entityHeader;

        public BasePickableEntityNodeModel(T children, EntityHeaderData item, string overrideName = null, bool isFavorite = false)
            : base(children)
        {
            this.entityHeader = item;
            // Goes through the property rather than the field, so passing true raises an
            // IsFavorite change notification during construction; passing false does not, because
            // the field already starts as false.
            this.IsFavorite = isFavorite;

            this.Label = (!String.IsNullOrEmpty(overrideName)) ? overrideName : entityHeader.EntityName;
        }

        public EntityPickerItem PickerItem
        {
            get
            {
                // A new item is built on each read, so a later change to Label shows up in the
                // next picked value.
                return new EntityPickerItem(this.Label, this.entityHeader);
            }
        }

        public bool IsFavorite
        {
            get
            {
                return this.isFavorite;
            }
            set
            {
                if (this.isFavorite == value)
                    return;

                this.isFavorite = value;
                this.OnPropertyChanged("IsFavorite");
            }
        }

        private bool canBeFavorite = true;
        public bool CanBeFavorite
        {
            get
            {
                return canBeFavorite;
            }
            set
            {
                if (canBeFavorite == value)
                    return;

                canBeFavorite = value;
                this.OnPropertyChanged("CanBeFavorite");
            }
        }

        public BaseActionType[] GetFavoriteActions()
        {
            return EntityPickerActionsHelper.GetActionsForEntity(NorbeTix.UI.SilverServices.Context, entityHeader);
        }

        /// <summary>
        /// Plain auto-property: unlike the favorite flags, changing it raises no notification.
        /// </summary>
        public bool IsSelected { get; set; }
    }

}
