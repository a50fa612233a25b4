/*
 * Editor control for database views that works like the table editor: the user picks one view,
 * picks its fields and access rules, and the result becomes a DatabaseViewDefinition. It adds no
 * write-step checkboxes. It loads and checks existence through DatabaseViewDefinitionService, and
 * it enables only read operations for views that have keys.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DecisionsFramework;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Folders;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

using Welnotec.Designers.DatabaseIntegration.Component;
using Welnotec.Designers.DatabaseIntegration.Controls;
using Welnotec.Designers.DatabaseIntegration.Dialogs;

using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;


namespace Welnotec.Designers.DatabaseIntegration.Controls
{
	public class ViewDefinition : BaseTableDefinition, IValidableEditor
	{
		Log log = new Log(typeof(TableDefinition));

		#region Constructor

		public ViewDefinition() : base() { }
		public ViewDefinition(String databaseId) : base(databaseId) { }
		public ViewDefinition(String databaseId, String definitionId) : base(databaseId, definitionId) { }

		#endregion

		/// <summary>
		/// Runs the base bindings first, then replaces the two title keys with view wording.
		/// </summary>
		protected override void SetBinding()
		{
			base.SetBinding();
			TranslationHelper.SetTranslationKey(TableDefinitionNameTitle, "View Definition name:");
			TranslationHelper.SetTranslationKey(TableNameTitle, "View name:");
		}

		/// <summary>
		/// Returns null when no view is selected. Keys and Fields come from fieldSelector rather
		/// than currentObject. No Insert, Update or Delete flags are copied, because a view
		/// definition carries only read operations.
		/// </summary>
		public DatabaseViewDefinition GetViewDefinition ()
		{
			if (currentObject == null)
				return null;

			DatabaseViewDefinition viewDefinition = new DatabaseViewDefinition()
			{
				EntityFolderID = databaseId,
				DefinitionId = currentObject.DefinitionId,
				TableName = currentObject.TableName,
				EntityName = currentObject.DefinitionName,
				SchemaName = currentObject.SchemaName,
				IsTableNameQuoted = currentObject.IsTableNameQuoted,
				Keys = fieldSelector.Keys,
				Fields = fieldSelector.SelectedFields.Select(f => f.Field).ToArray(),
				Count = currentObject.Count,
				GetAll = currentObject.GetAll,
				GetById = currentObject.GetById,
				Exists = currentObject.Exists,
				IdentityColumn = currentObject.IdentityColumn
			};

			// When no access rules exist, an empty array is stored rather than null.
			if (tasAccess.GetAccessDefinitions() != null && tasAccess.GetAccessDefinitions().Length > 0)
			{
				viewDefinition.AccessDefinitions = tasAccess.GetAccessDefinitions().Select(a => new DatabaseTableAccessDefinition()
				{
					Name = a.Name,
					FieldNames = a.FieldNames
				}).ToArray();
			}
			else
			{
				viewDefinition.AccessDefinitions = new DatabaseTableAccessDefinition[0];
			}

			return viewDefinition;
		}

		/// <summary>
		/// Cancelling (false) returns no errors. Otherwise the first failing check is the only
		/// message returned.
		/// </summary>
		public override string[] Validate(bool? dialogResult)
		{
			if (dialogResult.HasValue && !dialogResult.Value)
				return new string[] { };

			if (!IsTableDefined)
				return new string[] { "View is not defined" };

			if (string.IsNullOrEmpty(tbDefinitionName.Text))
				return new string[] { "View Definition name is empty" };

			if (fieldSelector.SelectedFields.IsEmpty())
				return new string[] { "View Definitios does not have any fields" };

			return new string[] { };
		}

		protected override BaseDatabaseTableDefinition GetDefinition(string definitionId)
		{
			return SilverServices.DatabaseViewDefinitionService.GetByID(SilverServices.Context, definitionId);
		}

		protected override bool DoesDBObjectExist(BaseDatabaseTableDefinition obj)
		{
			return SilverServices.DatabaseViewDefinitionService.DoesDBViewExist(SilverServices.Context, obj.EntityFolderID, obj.DefinitionId);
		}

		/// <summary>
		/// Count and GetAll are always set. The current DefinitionId is kept, so choosing a
		/// different view updates the existing definition instead of starting a new one.
		/// </summary>
		protected override SilverBaseTableDefinition GetDefinition(string tableName, string schemaName, string definitionId, string definitionName, string identityColumn, string[] keys, ParameterDefinition[] allFields)
		{
			SilverViewDefinition viewDefinition = new SilverViewDefinition()
			{
				TableName = tableName,
				IsTableNameQuoted = true, // since user selects table, we know it exists and name is backquoted
				DefinitionId = currentObject == null ? null : currentObject.DefinitionId,
				DefinitionName = definitionName,
				SchemaName = schemaName,
				Count = true,
				GetAll = true,
				Keys = keys,
				AllFields = allFields,
				IdentityColumn = identityColumn,
			};

			// With at least one key, for example {"Id"}, only GetById and Exists are switched on.
			// Without keys, both stay at their defaults.
			if (keys != null && keys.Length > 0)
			{
				viewDefinition.GetById = true;
				viewDefinition.Exists = true;
			}

			return viewDefinition;
		}

		protected override SilverBaseTableDefinition GetDefinition(BaseDatabaseTableDefinition obj)
		{
			// A non-view object becomes null through the "as" cast before it is wrapped.
			return new SilverViewDefinition(obj as DatabaseViewDefinition);
		}

		protected override TableSelectorDialog GetObjectSelector()
		{
			// Limits the picker to views and to one selection.
			return new TableSelectorDialog(databaseId, TablesAndViews.Views) { SelectMode = SelectionMode.Single };
		}
	}
}
