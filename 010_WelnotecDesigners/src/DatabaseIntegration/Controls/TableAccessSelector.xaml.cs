/*
 * Lets the user manage the access definitions of a database table. LoadTable appends the table's
 * existing definitions to the list box and keeps the table's fields. The Add, Edit and Delete
 * buttons open dialogs whose answers add, change or remove items in that list. Button enablement
 * is bound to two computed properties on the control itself, so any change to the fields, the
 * items or the selection must raise PropertyChanged for them. GetAccessDefinitions reads the
 * current list back out for the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NorbeTix.UI;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using Welnotec.Designers.DatabaseIntegration.Component;
using Welnotec.Designers.DatabaseIntegration.Dialogs;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public partial class TableAccessSelector : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Fields of the loaded table, passed to each definition dialog as the choices; null until
        /// LoadTable runs.
        /// </summary>
        private ParameterDefinition[] fields;

        public TableAccessSelector()
        {
            InitializeComponent();

            // Bindings target the named buttons created by InitializeComponent, so they must come
            // after it.
            SetBinding();
        }

        public TableAccessSelector(SilverBaseTableDefinition table)
        {
            InitializeComponent();

            SetBinding();

            LoadTable(table);
        }

        public void LoadTable(SilverBaseTableDefinition table)
        {
            // Existing definitions are appended to whatever the list already holds; a null or
            // empty array adds nothing.
            if (table.AccessDefinitions != null && table.AccessDefinitions.Length > 0)
            {
                Array.ForEach(table.AccessDefinitions, a => lstTableAccess.Items.Add(a));
            }
            fields = table.AllFields;

            // Both notifications are raised so the bound buttons re-read their state against the
            // new fields.
            OnPropertyChanged("FieldsListIsEmpty");
            OnPropertyChanged("AccessSelected");
        }

        private void RefreshAccessList()
        {
            OnPropertyChanged("AccessList");
            OnPropertyChanged("AccessSelected");
        }

        public bool AccessSelected
        {
            // True only when the table has fields, the list has items and one of them is selected;
            // this enables Edit and Delete.
            get { return FieldsListIsEmpty && lstTableAccess.Items != null && lstTableAccess.Items.Count > 0 && lstTableAccess.SelectedItem != null; }
        }

        public bool FieldsListIsEmpty
        {
            // True when at least one field is loaded, so Add stays disabled for a table without
            // fields or before LoadTable.
            get { return fields != null && fields.Length > 0; }
        }

        public SilverAccessDefinition[] GetAccessDefinitions()
        {
            // Any item that is not an access definition comes out as a null entry because of the
            // as cast.
            return lstTableAccess.Items.Select(o => o as SilverAccessDefinition).ToArray();
        }

        private void SetBinding()
        {
            btAdd.SetBinding(IsEnabledProperty, new Binding("FieldsListIsEmpty") { Source = this });
            btEdit.SetBinding(IsEnabledProperty, new Binding("AccessSelected") { Source = this });
            btDelete.SetBinding(IsEnabledProperty, new Binding("AccessSelected") { Source = this });
        }

        private void AddNewAccess(string name, string[] fields)
        {
            // Names must be unique within the list; on a duplicate only a warning is shown and the
            // entered data is dropped.
            if (lstTableAccess.Items.Count(a => (a as SilverAccessDefinition).Name == name) > 0)
            {
                MessageDialog.Warn(String.Format("Access Definition with Name = {0} already exists", name));
            }
            else
            {
                var access = new SilverAccessDefinition()
                {
                    Name = name,
                    FieldNames = fields
                };

                lstTableAccess.Items.Add(access);

                RefreshAccessList();
            }
        }

        private void EditAccess(SilverAccessDefinition access, string name, string[] fields)
        {
            // The uniqueness check is skipped when the name is unchanged, so saving under its own
            // name works, while renaming to another existing name warns and changes nothing.
            if (access.Name != name && lstTableAccess.Items.Count(a => (a as SilverAccessDefinition).Name == name) > 0)
            {
                MessageDialog.Warn(String.Format("Access Definition with Name = {0} already exists", name));
            }
            else
            {
                // The selected object is updated in place, so the list keeps the same item
                // instance.
                access.Name = name;
                access.FieldNames = fields;
            }
        }

        private void DeleteAccess(MessageDialogBase dialog, MessageDialogEventArgs args)
        {
            // Runs when the question dialog is answered; No leaves the list unchanged.
            if (args.MessageDialogResult == MessageDialogButton.No)
                return;

            // The item to remove is read from the Tag that Delete_Click put on the dialog.
            var access = dialog.Tag as SilverAccessDefinition;
            if (access == null)
                return;

            lstTableAccess.Items.Remove(access);

            RefreshAccessList();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new TableAccessDefinitionDialog(fields);

            // Only a close with DialogResult true adds anything; any other close leaves the list
            // as is.
            dialog.Closed += new EventHandler((closedSender, closedArgs) =>
            {
                if(dialog.DialogResult == true)
                {
                    AddNewAccess(dialog.AccessName, dialog.SelectedFields);
                }
            });

            dialog.CanResize = true;
            dialog.Show();
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            if (lstTableAccess.SelectedItem == null)
                return;

            var access = lstTableAccess.SelectedItem as SilverAccessDefinition;

            // The dialog is seeded with the selected definition, and changes reach it only through
            // EditAccess once the dialog closes with DialogResult true.
            var dialog = new TableAccessDefinitionDialog(access, fields);

            dialog.Closed += new EventHandler((closedSender, closedArgs) =>
            {
                if (dialog.DialogResult == true)
                {
                    EditAccess(access, dialog.AccessName, dialog.SelectedFields);
                }
            });

            dialog.CanResize = true;
            dialog.Show();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            const string msgQuestion = "Do you want to drop this access?";

            var msgDialog = MessageDialog.Question(msgQuestion, MessageDialogButton.Yes | MessageDialogButton.No, DeleteAccess);
            // DeleteAccess reads the item to remove from this Tag when the answer arrives.
            msgDialog.Tag = lstTableAccess.SelectedItem;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void lstTableAccess_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A selection change alters AccessSelected, so Edit and Delete are re-evaluated here.
            OnPropertyChanged("AccessSelected");
        }
    }
}
