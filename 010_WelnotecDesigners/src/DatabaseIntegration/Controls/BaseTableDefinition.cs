using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Themes;
using NorbeTix.UI.LocalServices;
using Welnotec.Designers.DatabaseIntegration.Component;
using Welnotec.Designers.DatabaseIntegration.Dialogs;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    /// <summary>
    /// Editor of one table or view definition of a database integration: its name, the table it
    /// reads (picked from the database), the fields and keys it uses, the read operations and the
    /// access rules. Subclasses add what tables or views have of their own and build the
    /// framework definition.
    /// </summary>
    public abstract class BaseTableDefinition : UserControl, INotifyPropertyChanged
    {
        private readonly Log log = new Log(typeof(BaseTableDefinition));

        protected string databaseId;
        protected SilverBaseTableDefinition currentObject;

        protected readonly TextBlock TableDefinitionNameTitle = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(3) };
        protected readonly TextBox tbDefinitionName = new TextBox { Margin = new Thickness(3) };
        protected readonly TextBlock TableNameTitle = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(3) };
        protected readonly TextBlock tbTableName = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(3) };
        protected readonly FieldsSelector fieldSelector = new FieldsSelector { Height = 180, Margin = new Thickness(3) };
        protected readonly Grid grSteps = new Grid { Margin = new Thickness(3) };
        protected readonly TableAccessSelector tasAccess = new TableAccessSelector { Margin = new Thickness(3) };

        protected BaseTableDefinition()
        {
            Grid root = new Grid();
            for (int i = 0; i < 5; i++)
                root.RowDefinitions.Add(new RowDefinition { Height = i == 2 ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            AddTo(root, TableDefinitionNameTitle, 0, 0, 1);
            AddTo(root, tbDefinitionName, 0, 1, 2);
            AddTo(root, TableNameTitle, 1, 0, 1);
            AddTo(root, tbTableName, 1, 1, 1);
            Button select = new Button { Content = "Select...", Margin = new Thickness(3) };
            select.Click += (s, e) => SelectDatabaseObject();
            ThemeManager.SetStyleKey(select, "Button");
            AddTo(root, select, 1, 2, 1);
            AddTo(root, fieldSelector, 2, 0, 3);
            AddTo(root, grSteps, 3, 0, 3);
            AddTo(root, tasAccess, 4, 0, 3);

            for (int i = 0; i < 3; i++)
                grSteps.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < 4; i++)
                grSteps.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Both run after the key's binding has set it (the selector raises them on Checked).
            fieldSelector.SelectedKeys += s => SilverDispatcher.BeginInvoke(this, () => OnPropertyChanged("IsKeyDefined"));
            fieldSelector.UnselectedKeys += s => SilverDispatcher.BeginInvoke(this, () => OnPropertyChanged("IsKeyDefined"));
            Content = root;
        }

        protected BaseTableDefinition(string databaseId)
            : this()
        {
            this.databaseId = databaseId;
        }

        /// <summary>Opens a stored definition: it is read off the UI thread and then shown.</summary>
        protected BaseTableDefinition(string databaseId, string definitionId)
            : this(databaseId)
        {
            SilverDispatcher.StartSafeThread(() =>
            {
                BaseDatabaseTableDefinition definition = GetDefinition(definitionId);
                if (definition == null)
                {
                    SilverDispatcher.Send(() => MessageDialog.Error("The definition was not found."));
                    return;
                }
                if (!DoesDBObjectExist(definition))
                    log.LogInfo(this, "{0} no longer exists in the database", definition.TableName);
                SilverDispatcher.Send(() => LoadObject(GetDefinition(definition)));
            });
        }

        private static void AddTo(Grid grid, UIElement element, int row, int column, int columnSpan)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            Grid.SetColumnSpan(element, columnSpan);
            grid.Children.Add(element);
        }

        /// <summary>A table or view is picked.</summary>
        public bool IsTableDefined
        {
            get { return currentObject != null && !string.IsNullOrEmpty(currentObject.TableName); }
        }

        /// <summary>At least one key field is marked; operations on single rows need one.</summary>
        public bool IsKeyDefined
        {
            get { return fieldSelector.Keys.Length > 0; }
        }

        /// <summary>
        /// Shows the definition: its name, table, fields with keys and access rules; the operation
        /// check boxes are built again for it (SetBinding).
        /// </summary>
        protected void LoadObject(SilverBaseTableDefinition definition)
        {
            currentObject = definition;
            grSteps.Children.Clear();
            SetBinding();
            OnPropertyChanged("IsTableDefined");
            OnPropertyChanged("IsKeyDefined");
        }

        /// <summary>
        /// Binds the controls to the current definition and adds the read operations to grSteps;
        /// subclasses add their own operations before calling it.
        /// </summary>
        protected virtual void SetBinding()
        {
            if (currentObject == null)
                return;

            tbDefinitionName.SetBinding(TextBox.TextProperty, new Binding("DefinitionName") { Source = currentObject, Mode = BindingMode.TwoWay });
            tbTableName.Text = string.IsNullOrEmpty(currentObject.SchemaName)
                ? currentObject.TableName
                : currentObject.SchemaName + "." + currentObject.TableName;

            ParameterDefinition[] fields = currentObject.AllFields ?? new ParameterDefinition[0];
            SilverFieldDefinition[] list = fields.Select(f => new SilverFieldDefinition(f)).ToArray();
            fieldSelector.LoadFieldList(list);
            fieldSelector.SelectedFields = (currentObject.Fields ?? fields).Select(f => new SilverFieldDefinition(f)).ToArray();
            fieldSelector.Keys = currentObject.Keys ?? new string[0];
            tasAccess.LoadTable(currentObject);

            AddStep("Count", "Count", 1, 0, false);
            AddStep("Get all", "GetAll", 2, 0, false);
            AddStep("Get by id", "GetById", 1, 1, true);
            AddStep("Exists", "Exists", 2, 1, true);
        }

        private void AddStep(string label, string property, int row, int column, bool needsKey)
        {
            CheckBox box = new CheckBox { Margin = new Thickness(10, 5, 0, 0) };
            TranslationHelper.SetTranslationKey(box, label);
            Grid.SetRow(box, row);
            Grid.SetColumn(box, column);
            box.SetBinding(CheckBox.IsCheckedProperty, new Binding(property) { Source = currentObject, Mode = BindingMode.TwoWay });
            if (needsKey)
                box.SetBinding(CheckBox.IsEnabledProperty, new Binding("IsKeyDefined") { Source = this });
            ThemeManager.SetStyleKey(box, "CheckBox");
            grSteps.Children.Add(box);
        }

        /// <summary>
        /// Lets the user pick the table or view; its columns, keys and identity column are then read
        /// from the database and a new definition of it is shown.
        /// </summary>
        private void SelectDatabaseObject()
        {
            TableSelectorDialog selector = GetObjectSelector();
            selector.Closed += (s, e) =>
            {
                if (selector.DialogResult != true || selector.SeletedTables.Length == 0)
                    return;
                SilverDBTableInfo table = selector.SeletedTables[0];
                string definitionName = string.IsNullOrWhiteSpace(tbDefinitionName.Text) ? table.TableName : tbDefinitionName.Text;
                SilverDispatcher.StartSafeThread(() =>
                {
                    BaseDatabaseTableDefinition read = SilverServices.DatabaseService.GetDatabaseObjectDefinition(SilverServices.Context, databaseId, table.SchemaName, table.TableName);
                    SilverDispatcher.Send(() => LoadObject(GetDefinition(table.TableName, table.SchemaName,
                        currentObject == null ? null : currentObject.DefinitionId, definitionName,
                        read == null ? null : read.IdentityColumn, read == null ? null : read.Keys, read == null ? null : read.Fields)));
                });
            };
            selector.Show();
        }

        public abstract string[] Validate(bool? dialogResult);

        /// <summary>The stored definition of that id.</summary>
        protected abstract BaseDatabaseTableDefinition GetDefinition(string definitionId);

        /// <summary>Whether the table or view of the stored definition is still in the database.</summary>
        protected abstract bool DoesDBObjectExist(BaseDatabaseTableDefinition obj);

        /// <summary>A new designer copy for the table or view just picked.</summary>
        protected abstract SilverBaseTableDefinition GetDefinition(string tableName, string schemaName, string definitionId, string definitionName, string identityColumn, string[] keys, ParameterDefinition[] allFields);

        /// <summary>The designer copy of a stored definition.</summary>
        protected abstract SilverBaseTableDefinition GetDefinition(BaseDatabaseTableDefinition obj);

        /// <summary>The dialog the table or view is picked in.</summary>
        protected abstract TableSelectorDialog GetObjectSelector();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
