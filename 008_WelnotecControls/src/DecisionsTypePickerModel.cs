/*
 * Specialises the base picker for choosing DecisionsType values. The tree root becomes a
 * DecisionsTypeTreeModel built from the shared data loader plus a map from entity type to
 * user-defined type folder. The convertOnClient flag, fixed at construction, selects how values
 * are stored. When it is true, the value is a DecisionsType object: it is turned into an id (a
 * native type's full name or a defined type's definition id) and rebuilt from a picked item
 * through the data-structure service. When it is false, the base id-string handling applies.
 * Labels use a DecisionsType's Name whatever the flag.
 */
using DecisionsFramework.Data.ORMapper;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Controls
{
	public class DecisionsTypePickerModel : BaseEntityPickerModel
	{
		/// <summary>
		/// Passed as given to the type tree model each time the root node is built.
		/// </summary>
		private Dictionary<EntityTypeInfo, string> userDefinedTypeFolders;
		private bool convertOnClient = false;
		public DecisionsTypePickerModel( EntityTypeInfo[] types, string[] filterNames, EntityPickerSettings settings, Dictionary<EntityTypeInfo, string> userDefinedTypeFoldersInfo, bool convertOnClient ) : base( types, filterNames, settings )
		{
			userDefinedTypeFolders = userDefinedTypeFoldersInfo;
			this.convertOnClient = convertOnClient;
		}

		public override NorbeTix.UI.Tree.ISilverNodeModel RootNavigationNode
		{
			get
			{
				return new RootDecisionsTypeTreeNodeModel( this.DataLoader, userDefinedTypeFolders );
			}
		}

		public override string GetLabelFromValue(object value)
		{
			if (value == null)
				return string.Empty;

			// Native and defined types alike are labelled by Name; any other non-null value falls
			// back to ToString.
			if (value is DecisionsType)
			{
				return ((DecisionsType)value).Name;
			}
			else
				return value.ToString();
		}

		public override string GetEntityIdFromValue(object value)
		{
			if (convertOnClient)
			{
				if (value == null)
					return null;

				string id = null;

				// A native type is identified by its full name and a defined type by its
				// definition id.
				if (value is DecisionsNativeType)
				{
					id = (value as DecisionsNativeType).FullName;
				}
				else if (value is DecisionsDefinedType)
				{
					// Work with a rule
					id = (value as DecisionsDefinedType).DefinitionId;
				}
				else
				{
					// With the flag on, any other value, including a plain id string, throws
					// instead of being passed through.
					throw new Exception("Unknown decisions type encountered");
				}
				return id;
			}
			else
				return base.GetEntityIdFromValue(value);
		}

		public override object GetValueFromPickedItem( EntityPickerItem item )
		{
			if( convertOnClient )
			{
				if (item == null)
					return null;

				// Items without EntityHeaderData give null.
				if (!(item.Data is EntityHeaderData))
					return null; // For now, can't process details.
				else
					return SilverServices.DataStructureService.GetDecisionsTypeByFullName( SilverServices.Context, GetEntityIdFromPickerItem(item) );
			}
			else
				return base.GetValueFromPickedItem( item );
		}
	}

	internal class RootDecisionsTypeTreeNodeModel : NorbeTix.UI.Tree.SilverNodeModelBase<DecisionsTypeTreeModel>
	{
		private EntityPickerDataLoader dataLoader;

		public RootDecisionsTypeTreeNodeModel( EntityPickerDataLoader dataLoader, Dictionary<DecisionsFramework.ServiceLayer.Services.Folder.EntityTypeInfo, string> userDefinedTypeFolders )
			: base( new DecisionsTypeTreeModel( dataLoader, userDefinedTypeFolders ) )
		{
			this.dataLoader = dataLoader;
		}
	}
}
