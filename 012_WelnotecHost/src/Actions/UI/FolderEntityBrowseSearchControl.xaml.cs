/*
 * Lets the user pick one entity, either by browsing a folder or by text search, and returns the
 * choice as FolderEntityData. Setup stores the pick and invoked type names and shows the folder
 * tree. A folder change or a search click then loads rows on a worker thread and pushes them into
 * one of two grids that share the same columns. Browse results are filtered here by type
 * assignability, while search results rely on the type argument passed to the service. GetAnswer
 * reads the hidden Id and type columns from the selected row on the active tab, and Validate
 * requires that answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Controls.ReportDesigner;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Core.Helpers;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.DataGrid;

namespace Welnotec.Host.Actions.UI
{
    public partial class FolderEntityBrowseSearchControl : UserControl, IValidableEditor
    {
        /// <summary>
        /// Context passed to every folder service call; it is set by Setup.
        /// </summary>
        DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext;
        /// <summary>
        /// These are full type names, not Type objects, and null or empty means no restriction. The
        /// pick pair filters the candidates, while the invoked pair is only copied into the answer.
        /// </summary>
        string pickType;
        string pickExtensionType;
        string invokedType;
        string invokedExtensionType;
        /// <summary>
        /// One column set is shared by both grids. Each FieldName must match a DataPair name in
        /// ConvertToReportRow.
        /// </summary>
        DecisionsFramework.Design.Report.Service.Comunication.ReportColumnInfo[] columns;

        public FolderEntityBrowseSearchControl()
        {
            InitializeComponent();
            // The last three columns are hidden; they carry the Id and type names that GetAnswer
            // reads back from a selected row.
            columns = new ReportColumnInfo[]
            {
                new ReportColumnInfo()
                {
                    FieldName = "EntityName",
                    FullTypeName = typeof(string).FullName,
                    IsVisible = true,
                    Title = "Entity Name",
                    AllowSort = true,
                    Width = 100
                },
                new ReportColumnInfo()
                {
                    FieldName = "ShortTypeName",
                    FullTypeName = typeof(string).FullName,
                    IsVisible = true,
                    Title = "Short Type Name",
                    AllowSort = true,
                    Width = 100
                },
                new ReportColumnInfo()
                {
                    FieldName = "LastSavedBy",
                    FullTypeName = typeof(string).FullName,
                    IsVisible = true,
                    Title = "Last Saved By",
                    AllowSort = true,
                    Width = 100
                },
                new ReportColumnInfo()
                {
                    FieldName = "LastSavedOn",
                    FullTypeName = typeof(DateTime).FullName,
                    IsVisible = true,
                    Title = "Last Saved On",
                    AllowSort = true,
                    Width = 100
                },
                new ReportColumnInfo()
                {
                    FieldName = "Id",
                    FullTypeName = typeof(string).FullName,
                    IsVisible = false,
                    Title = "Id"
                },
                new ReportColumnInfo()
                {
                    FieldName = "TypeName",
                    FullTypeName = typeof(string).FullName,
                    IsVisible = false,
                    Title = "TypeName"
                },
                new ReportColumnInfo()
                {
                    FieldName = "ExtensionTypeName",
                    FullTypeName = typeof(string).FullName,
                    IsVisible = false,
                    Title = "ExtensionTypeName"
                }
            };

            // Both grids start empty, so they show their headers before any folder or search is
            // loaded.
            gridContent.InitializeGrid(columns, new ReportRow[] { });
            gridSearch.InitializeGrid(columns, new ReportRow[] { });
        }

        public void Setup(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string pickEntityType, string invokedEntityType)
        {
            // Shorthand for callers without extension types; both extension filters are left null.
            Setup(userContext, pickEntityType, null, invokedEntityType, null);
        }

        public void Setup(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string pickEntityType, string pickEntityExtensionType, string invokedEntityType, string invokedEntityExtensionType)
        {
            this.pickType = pickEntityType;
            this.pickExtensionType = pickEntityExtensionType;
            this.invokedType = invokedEntityType;
            this.invokedExtensionType = invokedEntityExtensionType;
            this.userContext = userContext;

            // Folder content is loaded later, when the folder selection changes and
            // OnFolderChanged runs.
            selectFolder.DisplayFolders(null, false, false, false);
        }

        void ShowFolderContent(string folderID)
        {
            // When called on the UI thread, the method starts itself again on a worker thread so
            // the service call does not block the UI. The worker then hands the rows back to the
            // UI thread to update the grid.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string>(ShowFolderContent, folderID);
            }
            else
            {
                ReportRow[] entities = GetFolderContent(folderID);
                SilverInvoker.SafeExecuteUI(() =>
                {
                    // The null guard covers a FolderContentFetcher that returns null; the built-in
                    // path never returns null.
                    gridContent.InitializeGrid(columns, entities ?? new ReportRow[] { });
                });
            }
        }

        /// <summary>
        /// When set, this replaces the whole service lookup and type filter, and its rows are shown
        /// exactly as returned.
        /// </summary>
        public Func<string, ReportRow[]> FolderContentFetcher;

        /// <summary>
        /// Keeps only non-null headers. With no pick type, every header passes. With a pick type,
        /// the header's type must be assignable to it, and then the extension rule applies. Without
        /// a pick extension type, only headers with no extension type are kept. With one, only
        /// headers whose extension type is assignable to it are kept. Example: a pick type is set,
        /// there is no pick extension, and a header has ExtensionTypeName "X"; that header is
        /// dropped even if its main type matches. Null or empty service data yields an empty array.
        /// </summary>
        protected virtual ReportRow[] GetFolderContent(string folderId)
        {
            if (FolderContentFetcher != null)
                return FolderContentFetcher(folderId);

            // Without a fetcher, every entity header in the folder is requested and then filtered
            // below.
            EntityHeaderData[] data = NorbeTix.UI.SilverServices.FolderService.GetAllEntities(userContext, folderId);
            
            ReportRow[] result = null;
            if (data != null && data.Length > 0)
            {
                // The type names are resolved once per call, not once per header; these locals
                // shadow the string fields of the same names.
                Type pickType = string.IsNullOrEmpty(this.pickType) ? null : TypeUtilities.FindTypeByFullName(this.pickType);
                Type pickExtensionType = string.IsNullOrEmpty(this.pickExtensionType) ? null : TypeUtilities.FindTypeByFullName(this.pickExtensionType);

                List<EntityHeaderData> filteredData = new List<EntityHeaderData>();
                foreach (var d in data)
                {
                    if (d == null) { continue; }

                    if (pickType == null)
                        filteredData.Add(d);
                    else
                    {
                        // Each header's type is resolved by name to test assignability, so
                        // subclasses of the pick type also pass.
                        Type type = TypeUtilities.FindTypeByFullName(d.TypeName);
                        if (pickType.IsAssignableFrom(type))
                        {
                            if( pickExtensionType == null && string.IsNullOrEmpty(d.ExtensionTypeName))
                                filteredData.Add(d);
                            else if (pickExtensionType != null && !string.IsNullOrEmpty(d.ExtensionTypeName))
                            {
                                Type workExtensionType = TypeUtilities.FindTypeByFullName(d.ExtensionTypeName);

                                if (pickExtensionType.IsAssignableFrom(workExtensionType))
                                    filteredData.Add(d);
                            }
                        }
                    }
                }

                // Filtered headers go through the same row mapping that the search uses.
                result = filteredData.Select(ConvertToReportRow).ToArray();
            }

            return result ?? new ReportRow[] { };
        }

        private void OnSearchButtonClick(object sender, RoutedEventArgs e)
        {
            // Only null or empty text is rejected; text made only of spaces is still sent to the
            // search.
            if (string.IsNullOrEmpty(tbSearch.Text))
                MessageDialog.Warn("Please enter search text.");
            else
                PerformSearch(tbSearch.Text);
        }

        private void PerformSearch(string searchText)
        {
            // Same thread hop as ShowFolderContent: the search runs on a worker thread, and only
            // the grid update goes back to the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string>(PerformSearch, searchText);
            }
            else
            {
                EntityTypeInfo type = new DecisionsFramework.ServiceLayer.Services.Folder.EntityTypeInfo();
                if (!string.IsNullOrEmpty(pickType))
                    type.EntityTypeName = pickType;
                if (!string.IsNullOrEmpty(pickExtensionType))
                    type.ExtensionTypeName = pickExtensionType;
                // A single type entry is sent only if a pick type or extension type is known; with
                // neither, an empty array is passed. Unlike GetFolderContent, the results are not
                // filtered further here.
                var typeArray = string.IsNullOrEmpty(type.EntityTypeName) && string.IsNullOrEmpty(type.ExtensionTypeName) ? new EntityTypeInfo[] { } : new EntityTypeInfo[] { type };

                EntityHeaderData[] data = NorbeTix.UI.SilverServices
                    .FolderService.SearchEntities(userContext, searchText, typeArray, true, false, null, null, false, false, null, null, null, null, (FolderSearchType?)null);

                // A null result shows an empty grid.
                var entities = (data ?? new EntityHeaderData[] { }).Select(ehd => ConvertToReportRow(ehd)).ToArray();
                SilverInvoker.SafeExecuteUI(() =>
                {
                    gridSearch.InitializeGrid(columns, entities);
                });
            }
        }

        /// <summary>
        /// Each DataPair name matches a column FieldName; the Last Saved columns are filled from
        /// the header's ModifiedBy and ModifiedDate.
        /// </summary>
        private ReportRow ConvertToReportRow(EntityHeaderData ehd)
        {
            return new ReportRow()
            {
                EntityActions = null,
                PreviewText = null,
                Data = new DataPair[]
                {
                    new DataPair()
                    {
                        Name = "EntityName",
                        OutputValue=ehd.EntityName
                    },
                    new DataPair()
                    {
                        Name = "ShortTypeName",
                        OutputValue= ehd.ShortTypeName
                    },
                    new DataPair()
                    {
                        Name = "LastSavedBy",
                        OutputValue = ehd.ModifiedBy
                    },
                    new DataPair()
                    {
                        Name = "LastSavedOn",
                        OutputValue = ehd.ModifiedDate
                    },
                    new DataPair()
                    {
                        Name = "Id",
                        OutputValue=ehd.Id
                    },
                    new DataPair()
                    {
                        Name = "TypeName",
                        OutputValue=ehd.TypeName
                    },
                    new DataPair()
                    {
                        Name = "ExtensionTypeName",
                        OutputValue=ehd.ExtensionTypeName
                    }
                }
            };
        }

        /// <summary>
        /// On both tabs, the pick types come from the selected row and the invoked types come from
        /// Setup. Returns null when the active tab has no selection.
        /// </summary>
        public FolderEntityData GetAnswer()
        {
            // Only the grid on the active tab is read, and a selection left on the other tab is
            // ignored.
            if (tabSearch.IsSelected)
            {
                var item = gridSearch.GetSelectedItem<ReportRowItem>();
                // Search selections, like browse ones, come back as ReportRowItem and are
                // converted before values are read.
                ReportRow row = item != null ? ReportRowUtils.ToReportRow(item) : null;
                if (row != null)
                {
                    var data = new FolderEntityData();
                    data.PickEntityID = row.GetValue<string>("Id");
                    data.PickEntityName = row.GetValue<string>("EntityName");
                    data.PickEntityType = row.GetValue<string>("TypeName");
                    data.PickEntityExtensionType = row.GetValue<string>("ExtensionTypeName");
                    data.InvokedEntityType = invokedType;
                    data.InvokedEntityExtensionType = invokedExtensionType;
                    return data;
                }
            }
            else
            {
                // Browse grid selections are read as ReportRowItem, so they are converted to
                // a ReportRow before reading values.
                var row = gridContent.GetSelectedItem<ReportRowItem>();
                // With no selection, the method falls through and returns null.
                if (row != null)
                {
                    ReportRow reportRow = ReportRowUtils.ToReportRow(row);
                    if (reportRow != null)
                    {
                        var data = new FolderEntityData();
                        data.PickEntityID = reportRow.GetValue<string>("Id");
                        data.PickEntityName = reportRow.GetValue<string>("EntityName");
                        data.PickEntityType = reportRow.GetValue<string>("TypeName");
                        data.PickEntityExtensionType = reportRow.GetValue<string>("ExtensionTypeName");
                        data.InvokedEntityType = invokedType;
                        data.InvokedEntityExtensionType = invokedExtensionType;
                        return data;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A confirmed dialog fails validation until a row is selected on the active tab, while a
        /// cancelled one always passes. Returns null when valid.
        /// </summary>
        public string[] Validate(bool? dialogResult)
        {
            if (dialogResult == true)
            {
                if (GetAnswer() == null)
                {
                    return new string[] { "Please select data." };
                }
            }
            return null;
        }

        protected void OnFolderChanged(object sender, EventArgs e)
        {
            // Each folder change reloads the browse grid for that folder and replaces its previous
            // rows.
            ShowFolderContent(selectFolder.SelectedFolder.FolderID);
        }
    }
}
