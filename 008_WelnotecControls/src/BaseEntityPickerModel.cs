/*
 * Supplies default behaviour for an entity picker. It keeps the types, filter names and settings
 * given at construction and lazily builds one data loader from them. On each RootNavigationNode
 * read, it hands that loader to a fresh root tree node. Values travel as entity id strings: a
 * picked item yields the Id of its EntityHeaderData, and GetLabelFromValue turns an id back into a
 * name through the folder service. The title and the blind-pick label come from a short form of
 * the type name, but only when exactly one type is configured.
 */
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.Utilities.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Controls
{
	public class BaseEntityPickerModel : IEntityPickerModel
	{	
		protected EntityTypeInfo[] types;
		protected string[] filterNames;
		protected EntityPickerSettings settings;
		
		public BaseEntityPickerModel()
		{
		}

		/// <summary>
		/// Wraps the single type name in a one-element EntityTypeInfo array with no extension type,
		/// then defers to the array constructor.
		/// </summary>
		public BaseEntityPickerModel( string typeName, string[] filterNames, EntityPickerSettings settings ) : this( new EntityTypeInfo[]{ new EntityTypeInfo(){ EntityTypeName = typeName } }, filterNames, settings )
		{
		}

		public BaseEntityPickerModel( EntityTypeInfo[] types, string[] filterNames, EntityPickerSettings settings )
		{
			this.types = types;
			this.filterNames = filterNames;
			this.settings = settings;
		}

		public EntityPickerSettings Settings 
		{
			get { return settings; }
			set { settings = value; }
		}

		private EntityPickerDataLoader dataLoader;
		public virtual EntityPickerDataLoader DataLoader 
		{
			get
			{
				// The loader is created once, from the fields as they are at the first read. A
				// Settings object assigned later is not passed to the loader that already exists.
				if (dataLoader == null)
					dataLoader = new EntityPickerDataLoader(types, filterNames, settings);

				return dataLoader;
			}
		}

		public virtual NorbeTix.UI.Tree.ISilverNodeModel RootNavigationNode
		{
			// A new root node is built on every read, but all of them share the one cached loader.
			get { return new RootEntityTreeNodeModel( this.DataLoader ); }
		}

		public virtual string StyleKey { get { return string.Empty; } }

		public AbstractUserContext UserContext
		{
			get { return SilverServices.Context; }
		}

		public virtual string GetEntityIdFromValue( object value )
		{
			// Null maps to null, a string is used as the id unchanged, and any other value falls
			// back to ToString.
			if (value == null)
				return null;
			else if (value is string)
			{
				return (string) value;
			}
			else
				return value.ToString();
		}

		public virtual string GetLabelFromValue( object value )
		{
			if( value == null )
				return string.Empty;

			if( value is string )
			{
				// An empty id returns an empty label without calling the folder service.
				if( (string)value == string.Empty )
				{
					return string.Empty;
				}

				EntityHeaderData entityData =  SilverServices.FolderService.GetEntityByID(UserContext, (string)value);
				// An id the folder service cannot resolve is shown as "[not found]" rather than
				// left blank.
				if( entityData == null )
				{
					return "[not found]";
				}

				return entityData.EntityName;
			}
			else
				return value.ToString();
		}

		public virtual object GetValueFromPickedItem( EntityPickerItem item )
		{
			// Only items carrying EntityHeaderData produce a value, namely their Id string; any
			// other data gives null.
			EntityHeaderData entityData = item.Data as EntityHeaderData;
			if( entityData != null ) return entityData.Id;
			return null; // For now, can't process details.
		}

		public virtual bool HasSearch
		{
			get {return true;}
		}

		public virtual bool NotSelectableTree { get { return false; } }

		public string Title
		{
			// A non-empty settings title wins. Otherwise the title is "Pick " plus the short type
			// name, or "Pick Entity" when zero or several types are configured.
			get { return !string.IsNullOrEmpty(settings.Title) ? settings.Title : string.Format("Pick {0}", this.GetShortTypeName()); }
		}

		// {Type} [{Extension}]
		internal string GetShortTypeName()
		{
			try
			{
				if ( types != null && types.Length == 1 )
				{
					// Keeps only the segment after the last '.', so for a type A.B.Folder with
					// extension C.D.Ext the parts are Folder and [Ext], joined without a space.
					string shortType = types[0].EntityTypeName.Split(System.Type.Delimiter).Last();
					shortType = shortType.SplitCamelCaseString();

					string extension = string.IsNullOrEmpty(types[0].ExtensionTypeName) ? string.Empty : "[" + types[0].ExtensionTypeName.Split(System.Type.Delimiter).Last() + "]";

					return shortType + extension;
				}

				// Null, empty or multi-type arrays all fall back to the generic word "Entity".
				return "Entity";
			}
			catch
			{
				// Any failure while shortening the names, such as a null type name, also yields
				// "Entity" instead of throwing.
				return "Entity";
			}
		}

		#region BlindPick

		internal bool IsNeedToPickBlindly()
		{
			return DataLoader.IsNeedToPickBlindly();
		}

		internal string GetBlindPickIdentifierDisplayName()
		{
			// Only a single configured type whose short name lowercases to "account" prompts for
			// an e-mail address; every other case asks for a name.
			return this.GetShortTypeName().ToLower() == "account" ? "E-mail address" : "name";
		}

		#endregion

		#region IEntityPickerModel

		public string GetEntityIdFromPickerItem(EntityPickerItem item)
		{
			// A null item, or one whose data is not EntityHeaderData, gives null; the name and
			// description getters below follow the same rule.
			if(item == null)
				return null;

			var entityData = item.Data as EntityHeaderData;
			return entityData != null ? entityData.Id : null;
		}

		public string GetEntityNameFromPickerItem(EntityPickerItem item)
		{
			if(item == null)
				return null;

			var entityData = item.Data as EntityHeaderData;
			return entityData != null ? entityData.EntityName : null;
		}

		public string GetEntityDescriptionFromPickerItem(EntityPickerItem item)
		{
			if(item == null)
				return null;

			var entityData = item.Data as EntityHeaderData;
			return entityData != null ? entityData.EntityDescription : null;
		}

		#endregion
	}
}
