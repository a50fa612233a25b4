/*
 * Hosts a table or view definition editor inside a child window and saves it through the database
 * definition services. The abstract base gets the editor from GetDefinition, either new or loaded
 * by id, adds it to stPanel and wires OK and Cancel. On OK it validates the editor and converts it
 * with GetDatabaseObject. A background worker then calls AddObject when the object has no
 * DefinitionId, or EditObject otherwise. TableDefinitionDialog and ViewDefinitionDialog supply the
 * table or view editor, the conversion and the service calls, and the window closes with a true
 * result only after the worker completes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Workers;
using DecisionsFramework.ServiceLayer.AdministrativeTools.JobRunner;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data.Providers;
using DecisionsFramework.Utilities.Logging;
using NorbeTix.UI.Dialogs;
using Welnotec.Designers.DatabaseIntegration.Controls;


namespace Welnotec.Designers.DatabaseIntegration.Dialogs
{
    public abstract partial class BaseTableDefinitionDialog : SilverChildWindow
    {
        /// <summary>
        /// The editor control produced by GetDefinition; InitTable sets it and SaveAndExit
        /// validates and converts it.
        /// </summary>
        protected BaseTableDefinition definition;

        public BaseTableDefinitionDialog(string databaseId)
        {
            InitializeComponent();

            // GetDefinition is abstract and called from the base constructor, so a subclass
            // override runs before the subclass constructor body (for example, before WindowTitle
            // is set) and must not rely on state set there.
            InitTable(GetDefinition(databaseId));
        }

        public BaseTableDefinitionDialog(string databaseId, string tableDefinitionId)
        {
            InitializeComponent();

            InitTable(GetDefinition(databaseId, tableDefinitionId));
        }

        protected abstract BaseTableDefinition GetDefinition(string databaseId);
        protected abstract BaseTableDefinition GetDefinition(string databaseId, string definitionId);
        protected abstract BaseDatabaseTableDefinition GetDatabaseObject(BaseTableDefinition def);


        /// <summary>
        /// Stretches the editor to fill the panel, adds it and hooks both buttons; each constructor
        /// calls this once.
        /// </summary>
        private void InitTable(BaseTableDefinition definition)
        {
            this.definition = definition;
            definition.HorizontalAlignment = HorizontalAlignment.Stretch;
            definition.VerticalContentAlignment = VerticalAlignment.Stretch;
            stPanel.Children.Add(definition);

            DefaultWindowSize = new System.Windows.Size(450, 480);
            CancelButton.Click += OnCancelButtonClick;
            OKButton.Click += OnOkButtonClick;
        }

        protected abstract void AddObject(BaseDatabaseTableDefinition def);
        protected abstract void EditObject(BaseDatabaseTableDefinition def);

        private void SaveAndExit()
        {
            // Any validation message blocks saving: the window stays open and nothing is converted
            // or sent.
            var validate = definition.Validate(true);
            if (!ArrayUtilities.IsEmpty(validate))
            {
                MessageDialog.Warn(String.Join("/n", validate));
                return;
            }

            // Conversion runs on the calling thread before the worker starts, so the worker only
            // sends an object that is already built.
            var def = GetDatabaseObject(definition);

            var worker = new BackgroundWorker { CanCloseWhenCrashed = true };
            // Closing the progress window and setting DialogResult both go through the worker's
            // dispatcher, and only this path closes the dialog with true.
            worker.Completed += (s, a) => worker.Dispatcher.BeginInvoke(() =>
                {
                    worker.Close();
                    DialogResult = true;
                });

            // On failure only the progress window closes; the dialog stays open with its edits and
            // the exception is shown.
            worker.Crashed += (s, a) =>
            {
                worker.Dispatcher.BeginInvoke(worker.Close);
                SilverErrorPopup.ShowException("Error", "Error while saving object", a.Exception);
            };

            worker.SetWindowTitle("Saving table");
            worker.Show();
            worker.Start(w =>
            {
                w.ShowMessage("Saving");
                // A null or empty DefinitionId marks an object not yet stored, so it is added;
                // otherwise the existing one is updated.
                if (String.IsNullOrEmpty(def.DefinitionId))
                    AddObject(def);
                else
                    EditObject(def);
            });
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            SaveAndExit();
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }


    /// <summary>
    /// Table variant that uses the TableDefinition editor, GetTableDefinition for conversion and
    /// the AddTable/UpdateTable service calls.
    /// </summary>
    public class TableDefinitionDialog : BaseTableDefinitionDialog
    {

        public TableDefinitionDialog(string databaseId)
            : base(databaseId)
        {
            WindowTitle = "Add Table";
        }

        public TableDefinitionDialog(string databaseId, string tableDefinitionId)
            : base(databaseId, tableDefinitionId)
        {
            WindowTitle = "Edit Table";
        }

        protected override BaseTableDefinition GetDefinition(string databaseId)
        {
            return new TableDefinition(databaseId);
        }

        protected override BaseTableDefinition GetDefinition(string databaseId, string definitionId)
        {
            return new TableDefinition(databaseId, definitionId);
        }

        protected override BaseDatabaseTableDefinition GetDatabaseObject(BaseTableDefinition def)
        {
            // def must be the TableDefinition created by this class's GetDefinition for the
            // as-cast to yield an object.
            return (def as TableDefinition).GetTableDefinition();
        }

        protected override void AddObject(BaseDatabaseTableDefinition def)
        {
            // A new table is placed in the object's EntityFolderID folder; the update call takes
            // no folder.
            SilverServices.DatabaseTableDefinitionService.AddTable(
                    SilverServices.Context,
                    def.EntityFolderID,
                    def as DatabaseTableDefinition);
        }

        protected override void EditObject(BaseDatabaseTableDefinition def)
        {
            SilverServices.DatabaseTableDefinitionService.UpdateTable(
                    SilverServices.Context,
                    def as DatabaseTableDefinition);
        }
    }


    /// <summary>
    /// View variant that mirrors TableDefinitionDialog with the ViewDefinition editor and the view
    /// service.
    /// </summary>
    public class ViewDefinitionDialog : BaseTableDefinitionDialog
    {

        public ViewDefinitionDialog(string databaseId)
            : base(databaseId)
        {
            WindowTitle = "Add View";
        }

        public ViewDefinitionDialog(string databaseId, string tableDefinitionId)
            : base(databaseId, tableDefinitionId)
        {
            WindowTitle = "Edit View";
        }

        protected override BaseTableDefinition GetDefinition(string databaseId)
        {
            return new ViewDefinition(databaseId);
        }

        protected override BaseTableDefinition GetDefinition(string databaseId, string definitionId)
        {
            return new ViewDefinition(databaseId, definitionId);
        }

        protected override BaseDatabaseTableDefinition GetDatabaseObject(BaseTableDefinition def)
        {
            return (def as ViewDefinition).GetViewDefinition();
        }

        protected override void AddObject(BaseDatabaseTableDefinition def)
        {
            // A new view is placed in the object's EntityFolderID folder, as with tables.
            SilverServices.DatabaseViewDefinitionService.AddView(
                    SilverServices.Context,
                    def.EntityFolderID,
                    def as DatabaseViewDefinition);
        }

        protected override void EditObject(BaseDatabaseTableDefinition def)
        {
            SilverServices.DatabaseViewDefinitionService.UpdateView(
                    SilverServices.Context,
                    def as DatabaseViewDefinition);
        }
    }

}
