/*
 * Lists the tables or views of one database and lets the user pick from them. The constructor
 * records which kind is wanted, sets the heading and calls LoadTableList. LoadTableList moves
 * itself onto a separate thread, starts an asynchronous database request and waits for its result.
 * The result is marshalled back to the UI thread and shown sorted by name, or a no-items text
 * appears instead. Callers set SelectMode and read SeletedTables after OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;
using Welnotec.Controls.Editors;
using Welnotec.Designers.DatabaseIntegration.Component;


namespace Welnotec.Designers.DatabaseIntegration.Dialogs
{
    public partial class TableSelectorDialog : SilverChildWindow
    {
        /// <summary>
        /// Chooses between table and view calls in LoadTableList and its callbacks, which may run
        /// on another thread.
        /// </summary>
        TablesAndViews loadMode;


        public TableSelectorDialog(string databaseId, TablesAndViews loadMode)
        {
            InitializeComponent();
            WindowTitle = "Table list";
            DefaultWindowSize = new Size(400, 600);

            // Must be assigned before LoadTableList, which reads it.
            this.loadMode = loadMode;
            LoadTableList(databaseId);

            if(loadMode == TablesAndViews.Tables)
                TranslationHelper.SetTranslationKey(tbTitle, "Select Table:");
            else
                TranslationHelper.SetTranslationKey(tbTitle, "Select View:");
        }


        public SelectionMode SelectMode
        {
            get { return cklTables.SelectionMode; }
            set { cklTables.SelectionMode = value; }
        }

        public SilverDBTableInfo[] SeletedTables
        {
            get 
            {
                if (cklTables.SelectedItems == null || cklTables.SelectedItems.Count == 0)
                    return new SilverDBTableInfo[] {};

                List<SilverDBTableInfo> tables = new List<SilverDBTableInfo>();
                if (cklTables.SelectionMode == SelectionMode.Single)
                {
                    // In single selection mode only the last entry of SelectedItems is returned,
                    // so the result holds at most one table.
                    tables.Add(cklTables.SelectedItems[cklTables.SelectedItems.Count - 1] as SilverDBTableInfo);
                }
                else
                {
                    // In other modes every selected item is returned in SelectedItems order.
                    tables.AddRange(cklTables.SelectedItems.Cast<SilverDBTableInfo>());
                }
                return tables.ToArray();
            }
            set 
            {
                // Adds to the current selection rather than replacing it.
                foreach (SilverDBTableInfo table in value)
                    cklTables.SelectedItems.Add(table);
            }
        }


        private void LoadTableList(string databaseId)
        {
            // When called on the UI thread it restarts itself on a separate thread and returns, so
            // the wait below never blocks the UI.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string>(LoadTableList, databaseId);
                return;
            }
            string requestId = null;

            // The returned request id identifies the request in the wait, result and error calls
            // below.
            if (loadMode == TablesAndViews.Tables)
                requestId = SilverServices.DatabaseService.StartGetAllTableInfo(SilverServices.Context, databaseId);
            else
                requestId = SilverServices.DatabaseService.StartGetAllViewInfo(SilverServices.Context, databaseId);

            // The first callback reads the result, the second reports a timeout for this request
            // id and the third shows the error text the service reports for it.
            AsyncRequestHelper.WaitForDatabaseServiceRequest(requestId, 2000, 20,
                () =>
                {
                    DecisionsFramework.Data.DataTypes.DBTableInfo[] tables = null;

                    if (loadMode == TablesAndViews.Tables)
                        tables = SilverServices.DatabaseService.GetGetAllTableInfoResult(SilverServices.Context, requestId);
                    else
                        tables = SilverServices.DatabaseService.GetGetAllViewInfoResult(SilverServices.Context, requestId);

                    // A null result becomes an empty array, which makes InitList show the no-items
                    // text; the list is built here and then handed to the UI thread through Send.
                    SilverDispatcher.Send(
                        () => InitList(tables != null ?
                            tables.Select(t => new SilverDBTableInfo(t)).ToArray() :
                            new SilverDBTableInfo[]{}));    
                },
                () =>
                {
                    string errorMsg = String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId);
                    SilverDispatcher.Send(
                        () => MessageDialog.Error(errorMsg));
                },
                () =>
                {
                    string errorMsg = SilverServices.DatabaseService.GetRequestError(SilverServices.Context, requestId);
                    SilverDispatcher.Send(
                        () => MessageDialog.Error(errorMsg));
                }
            );
            
        }


        /// <summary>
        /// Exactly one of tbNoItems and cklTables ends up visible. Items are ordered by TableName,
        /// so Orders, Customers is shown as Customers, Orders.
        /// </summary>
        private void InitList(SilverDBTableInfo[] tables)
        {
            tbNoItems.Visibility = tables.Length > 0 ? Visibility.Collapsed : Visibility.Visible;
            cklTables.Visibility = tables.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (tables != null && tables.Length > 0)
                cklTables.ItemsSource = tables.OrderBy(t => t.TableName);
            else
                cklTables.ItemsSource = null;
        }


        #region Dialog

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion

    }
}
