/*
 * WPF editor control that lets a user pick one database table, choose its fields, keys and access
 * rules, and turn that into a DatabaseTableDefinition. The inherited state (currentObject,
 * fieldSelector, tasAccess, databaseId) is shared by all members. The protected overrides give the
 * base class its table-only selector dialog, the loading and existence checks through
 * DatabaseTableDefinitionService, and the wrapping of loaded or newly selected tables as
 * SilverTableDefinition. SetBinding adds four write-step checkboxes bound to currentObject.
 * GetTableDefinition and Validate read the finished state back out.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using DecisionsFramework;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Folders;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;

using Welnotec.Designers.DatabaseIntegration.Component;
using Welnotec.Designers.DatabaseIntegration.Dialogs;


namespace Welnotec.Designers.DatabaseIntegration.Controls
{
	public class TableDefinition : BaseTableDefinition, IValidableEditor
	{
		Log log = new Log(typeof(TableDefinition));

		#region Constructor

		public TableDefinition() : base() { }
		public TableDefinition(String databaseId) : base(databaseId) { }
		public TableDefinition(String databaseId, String definitionId) : base(databaseId, definitionId) { }

		#endregion

		/// <summary>
		/// The step checkboxes are built before the base bindings run, and the two title keys are
		/// set afterwards so they replace whatever the base assigns.
		/// </summary>
		protected override void SetBinding()
		{
			CreateCheckBoxesForUpdateSteps();

			base.SetBinding();
			TranslationHelper.SetTranslationKey(TableDefinitionNameTitle, "Table Definition name:");
			TranslationHelper.SetTranslationKey(TableNameTitle, "Table name:");
		}

		/// <summary>
		/// Adds a 2x2 block to grSteps: Insert at row 1 and Update at row 2 in column 2, Insert or
		/// Update at row 1 and Delete at row 2 in column 3. Each box is checkable only while
		/// IsKeyDefined on this control is true.
		/// </summary>
		private void CreateCheckBoxesForUpdateSteps() 
		{
			CheckBox insert = new CheckBox() { Margin = new Thickness(10, 5, 0, 0) };
			TranslationHelper.SetTranslationKey(insert, "Insert");
			Grid.SetRow(insert, 1);
			Grid.SetColumn(insert, 2);
			// The Source is fixed when the binding is created, so this box stays tied to whichever
			// object currentObject held at that moment.
			insert.SetBinding(CheckBox.IsCheckedProperty, new Binding("Insert") { Source = currentObject as SilverTableDefinition, Mode = BindingMode.TwoWay });
			insert.SetBinding(CheckBox.IsEnabledProperty, new Binding("IsKeyDefined") { Source = this });
			ThemeManager.SetStyleKey(insert, "CheckBox");
			grSteps.Children.Add(insert);

			CheckBox update = new CheckBox() { Margin = new Thickness(10, 5, 0, 0) };
			TranslationHelper.SetTranslationKey(update, "Update");
			Grid.SetRow(update, 2);
			Grid.SetColumn(update, 2);
			update.SetBinding(CheckBox.IsCheckedProperty, new Binding("Update") { Source = currentObject as SilverTableDefinition, Mode = BindingMode.TwoWay });
			update.SetBinding(CheckBox.IsEnabledProperty, new Binding("IsKeyDefined") { Source = this });
			ThemeManager.SetStyleKey(update, "CheckBox");
			grSteps.Children.Add(update);

			CheckBox insertOrUpdate = new CheckBox() { Margin = new Thickness(10, 5, 0, 0) };
			TranslationHelper.SetTranslationKey(insertOrUpdate, "Insert or Update");
			Grid.SetRow(insertOrUpdate, 1);
			Grid.SetColumn(insertOrUpdate, 3);
			insertOrUpdate.SetBinding(CheckBox.IsCheckedProperty, new Binding("InsertOrUpdate") { Source = currentObject as SilverTableDefinition, Mode = BindingMode.TwoWay });
			insertOrUpdate.SetBinding(CheckBox.IsEnabledProperty, new Binding("IsKeyDefined") { Source = this });
			ThemeManager.SetStyleKey(insertOrUpdate, "CheckBox");
			grSteps.Children.Add(insertOrUpdate);

			CheckBox delete = new CheckBox() { Margin = new Thickness(10, 5, 0, 0) };
			TranslationHelper.SetTranslationKey(delete, "Delete");
			Grid.SetRow(delete, 2);
			Grid.SetColumn(delete, 3);
			delete.SetBinding(CheckBox.IsCheckedProperty, new Binding("Delete") { Source = currentObject as SilverTableDefinition, Mode = BindingMode.TwoWay });
			delete.SetBinding(CheckBox.IsEnabledProperty, new Binding("IsKeyDefined") { Source = this });
			ThemeManager.SetStyleKey(delete, "CheckBox");
			grSteps.Children.Add(delete);
		}

		/// <summary>
		/// Returns null when nothing has been selected or loaded. Otherwise it copies the step
		/// flags and names from currentObject, but takes Keys and Fields from fieldSelector, so
		/// edits made in the selector win over the stored object.
		/// </summary>
		public DatabaseTableDefinition GetTableDefinition()
		{
			if (currentObject == null)
				return null;

			DatabaseTableDefinition tableDefinition = new DatabaseTableDefinition()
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
                Insert = (currentObject as SilverTableDefinition).Insert,
                Update = (currentObject as SilverTableDefinition).Update,
                InsertOrUpdate = (currentObject as SilverTableDefinition).InsertOrUpdate,
                Delete = (currentObject as SilverTableDefinition).Delete,
				Exists = currentObject.Exists,
				IdentityColumn = currentObject.IdentityColumn
			};

			// When there are no access rules, an empty array is stored instead of null, so
			// consumers can iterate AccessDefinitions without a null check.
			if (tasAccess.GetAccessDefinitions() != null && tasAccess.GetAccessDefinitions().Length > 0)
			{
				// Each entry is copied into a new DatabaseTableAccessDefinition that carries only
				// its Name and FieldNames.
				tableDefinition.AccessDefinitions = tasAccess.GetAccessDefinitions().Select(a => new DatabaseTableAccessDefinition()
				{
					Name = a.Name,
					FieldNames = a.FieldNames
				}).ToArray();
			}
			else
			{
				tableDefinition.AccessDefinitions = new DatabaseTableAccessDefinition[0];
			}

			return tableDefinition;
		}


		/// <summary>
		/// A cancelled dialog (false) skips every check. Null or true runs them in order and
		/// reports only the first failure, so the result has zero or one message.
		/// </summary>
		public override string[] Validate(bool? dialogResult)
		{
			if (dialogResult.HasValue && !dialogResult.Value)
				return new string[] { };

			if (!IsTableDefined)
				return new string[] { "Table is not defined" };

			if (string.IsNullOrEmpty(tbDefinitionName.Text))
				return new string[] { "Table Definition name is empty"};

            if (fieldSelector.SelectedFields.IsEmpty())
                return new string[] {"Table Definitios does not have any fields"};

			return new string[] { };
		}

		protected override BaseDatabaseTableDefinition GetDefinition(string definitionId)
		{
            return SilverServices.DatabaseTableDefinitionService.GetByID(SilverServices.Context, definitionId);
		}

		protected override bool DoesDBObjectExist(BaseDatabaseTableDefinition obj)
		{
            return SilverServices.DatabaseTableDefinitionService.DoesDBTableExist(SilverServices.Context, obj.EntityFolderID, obj.DefinitionId);
		}

		/// <summary>
		/// Builds a fresh definition after the user picks a table. It keeps the current
		/// DefinitionId, so re-selecting a table keeps the same definition identity. Count and
		/// GetAll are always on.
		/// </summary>
		protected override SilverBaseTableDefinition GetDefinition(string tableName, string schemaName, string definitionId, string definitionName, string identityColumn, string[] keys, ParameterDefinition[] allFields)
		{
			SilverTableDefinition tableDefinition = new SilverTableDefinition()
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

			// Operations that address one row are enabled only when the table has keys. For
			// example, keys {"Id"} turns on all six flags below, while null or an empty array
			// leaves them at their defaults.
			if (keys != null && keys.Length > 0)
			{
				tableDefinition.GetById = true;
				tableDefinition.Insert = true;
				tableDefinition.Update = true;
                tableDefinition.InsertOrUpdate = true;
                tableDefinition.Delete = true;
				tableDefinition.Exists = true;
			}

			return tableDefinition;
		}

		protected override SilverBaseTableDefinition GetDefinition(BaseDatabaseTableDefinition obj)
		{
			// The cast with "as" yields null for any object that is not a DatabaseTableDefinition,
			// and that null is what gets passed to the wrapper.
			return new SilverTableDefinition(obj as DatabaseTableDefinition);
		}

		protected override TableSelectorDialog GetObjectSelector()
		{
			// Offers only tables, not views, and allows a single selection.
			return new TableSelectorDialog(databaseId, TablesAndViews.Tables)  { SelectMode = SelectionMode.Single };
		}
	}
}
