/*
 * Loads the actions a user can run on report grid rows: for one row, its preview text and the
 * action headers of its first entity link; for several rows, the group actions shared by all their
 * entity links. LoadActions turns grid items into ReportRow objects, and LoadRowsActions stores
 * the filter settings in fields and stamps the request time. It then runs LoadActionsAsync, which
 * calls the static loaders and passes the result to the caller's handler through the dispatcher,
 * unless a newer request has started. Each static loader applies the same filter: categories
 * first, then names, keyed by unique action name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Browser;
using NorbeTix.UI;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Controls.ReportDesigner
{
    /// <summary>
    /// Asynchronous load of report row actions.
    /// Actions are loaded for last row added to a DataGrid. When a new row is added, previous execution is aboarded if not completed. 
    /// </summary>
    public class ReportRowsActionsLoader
    {
        /// <summary>
        /// Time of the latest LoadRowsActions call; starts as DateTime.MinValue. A worker compares
        /// it with its own start stamp after the service call and drops its result once a newer
        /// request has moved it forward.
        /// </summary>
        private DateTime loaderTimeStamp = new DateTime();
        /// <summary>
        /// Single-row loads pass the row actions with null group actions, a count of 0 and the
        /// caller's target item. Multi-row loads pass null row actions, the group actions, the
        /// number of entity links and a null target.
        /// </summary>
        internal delegate void RowActionsLoadedHandler(ReportRowActions entityAction, GroupAction[] groupActions, int rowsCount, object targetItem);


        /// <summary>
        /// These four filter fields are written by LoadRowsActions and read by LoadActionsAsync,
        /// possibly on a worker thread, so each new request replaces the settings every worker
        /// reads from then on.
        /// </summary>
        private bool filterRowActions;
        // Added for Sys Administrator. See methods:  LoadActions and LoadReportRowActions in class ReportRowsActionsLoader/ 
        private string[] categoriesToShow;
        
        private bool filterRowActionsByName;
        // Added for Sys Administrator. See methods:  LoadActions and LoadReportRowActions in class ReportRowsActionsLoader/ 
        private string[] actionsToShow;

        /// <summary>
        /// Items that are not ReportRowItem are skipped by OfType. When none remain, no load
        /// starts, the handler is never called and loaderTimeStamp is left unchanged, so an earlier
        /// load that is still running can still deliver its result.
        /// </summary>
        internal void LoadActions(IList items, object targetItem, RowActionsLoadedHandler refreshHandler, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow)
        {
            List<ReportRow> reportRows = new List<ReportRow>();
            foreach(ReportRowItem row in items.OfType<ReportRowItem>())
                reportRows.Add(ReportRowUtils.ToReportRow(row));

            //run action only if at least one row is present
            if (reportRows.Count == 0) return;

            LoadRowsActions(reportRows.ToArray(), targetItem, refreshHandler, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow);
        }

        /// <summary>
        /// Copies only the entity links and preview text into a new ReportRow and runs the
        /// single-row loader synchronously on the caller's thread. A null item gives null.
        /// </summary>
        internal static ReportRowActions LoadReportRowActions(ReportRowItem rowItem, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow)
        {
            if (rowItem == null) return null;

            ReportRow row = new ReportRow();
            row.EntityActions = rowItem.EntityActions;
            row.PreviewText = rowItem.PreviewText;
            return LoadReportRowActions(row, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow);
        }

        //empty preview text or no action: load actions
        internal static void LoadReportRowData(ReportRowItem rowItem, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow)
        {
            // Only the first entity link is used. An item with no links is left unchanged.
            EntityReportAction entityReferenceAction = null;
            if (!rowItem.EntityActions.IsEmpty())
            {
                entityReferenceAction = rowItem.EntityActions[0];
            }
            
            if (entityReferenceAction != null)
            {
                DecisionsFramework.ServiceLayer.Actions.ActionHeader[] actionHeaders = null;
                string previewText = rowItem.PreviewText;
                // With no preview text, one service call fetches both the description and the
                // headers. Otherwise only the headers are fetched and the existing preview text is
                // kept.
                if (string.IsNullOrEmpty(previewText))
                {
                    EntityDescriptionAndActions result = SilverServices.FolderService.GetDescriptionAndActionsForAnyEntity(SilverServices.Context, new DecisionsFramework.ServiceLayer.Actions.EntityActionType[] { DecisionsFramework.ServiceLayer.Actions.EntityActionType.RuntimeControlsAction }, entityReferenceAction.EntityTypeName, entityReferenceAction.EntityID);
                    previewText = result.Description;
                    actionHeaders = result.ActionHeaders;
                }
                else
                {
                    actionHeaders = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new DecisionsFramework.ServiceLayer.Actions.EntityActionType[] {DecisionsFramework.ServiceLayer.Actions.EntityActionType.RuntimeControlsAction}, entityReferenceAction.EntityTypeName, entityReferenceAction.EntityID);
                }

                // Keyed by ActionUniqueName. The category pass uses Add, so it expects unique
                // names among the headers; the name pass checks ContainsKey, so an action matched
                // by both filters appears once. Example: categories {A} and names {Open} over X(A,
                // Edit), Y(B, Open), Z(B, Delete) keep X and Y.
                Dictionary<string, DecisionsFramework.ServiceLayer.Actions.ActionHeader> actionsDictionary = new Dictionary<string, DecisionsFramework.ServiceLayer.Actions.ActionHeader>();

                #region Start.Feature: Show only Specific categories
                if (filterRowActions && categoriesToShow != null && categoriesToShow.Length > 0)
                {
                    foreach (DecisionsFramework.ServiceLayer.Actions.ActionHeader ah in actionHeaders ?? new DecisionsFramework.ServiceLayer.Actions.ActionHeader[0])
                        if (categoriesToShow.Contains(ah.Category))
                            actionsDictionary.Add(ah.ActionUniqueName, ah);
                }
                #endregion

                #region Start.Feature: Show only specific Actions
                if (filterRowActionsByName && actionsToShow != null && actionsToShow.Length > 0)
                {
                    foreach (DecisionsFramework.ServiceLayer.Actions.ActionHeader ah in actionHeaders ?? new DecisionsFramework.ServiceLayer.Actions.ActionHeader[0])
                        if (actionsToShow.Contains(ah.Name) && !actionsDictionary.ContainsKey(ah.ActionUniqueName))
                            actionsDictionary.Add(ah.ActionUniqueName, ah);
                }
                #endregion

                // When either flag is on, the filtered set replaces the full list even if the
                // matching filter list was null or empty. For example, filterRowActions true with
                // no categories leaves no actions at all.
                if (filterRowActions || filterRowActionsByName)
                {
                    actionHeaders = actionsDictionary.Values.ToArray();
                }

                // RowActionHeaders turns null into an empty array and raises the notifications
                // that recompute GridAction.
                rowItem.PreviewText = previewText;
                rowItem.EntityInfo = entityReferenceAction;
                rowItem.RowActionHeaders = actionHeaders;
            }
        }

        /// <summary>
        /// Loads actions for a single row.
        /// This static method is used to load actions for selected objects.
        /// </summary>
        internal static ReportRowActions LoadReportRowActions(ReportRow row, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow)
        {
            if (row == null) return null;

            ReportRowActions rra = null;

            // A row without entity links yields actions only when it has non-blank preview text,
            // and then with a null entity and no headers. Otherwise the result is null, and the
            // async path then skips the handler.
            if (row.EntityActions == null || row.EntityActions.Length == 0)
            { //no entity link
                if (!string.IsNullOrWhiteSpace(row.PreviewText))
                    rra = new ReportRowActions(row, null, row.PreviewText ?? string.Empty, new DecisionsFramework.ServiceLayer.Actions.ActionHeader[0]);
            }
            else
            { 
               DecisionsFramework.ServiceLayer.Actions.ActionHeader[] actionHeaders = null;
                string previewText = row.PreviewText;
                if (string.IsNullOrEmpty(previewText))
                {
                    EntityDescriptionAndActions result = SilverServices.FolderService.GetDescriptionAndActionsForAnyEntity(SilverServices.Context, new DecisionsFramework.ServiceLayer.Actions.EntityActionType[] { DecisionsFramework.ServiceLayer.Actions.EntityActionType.RuntimeControlsAction }, row.EntityActions[0].EntityTypeName, row.EntityActions[0].EntityID);
                    previewText = result.Description;
                    actionHeaders = result.ActionHeaders;
                }
                else
                {
                    actionHeaders = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new DecisionsFramework.ServiceLayer.Actions.EntityActionType[]{DecisionsFramework.ServiceLayer.Actions.EntityActionType.RuntimeControlsAction}, row.EntityActions[0].EntityTypeName, row.EntityActions[0].EntityID);
                }
               
                Dictionary<string, DecisionsFramework.ServiceLayer.Actions.ActionHeader> actionsDictionary = new Dictionary<string, DecisionsFramework.ServiceLayer.Actions.ActionHeader>();

                #region Start.Feature: Show only Specific categories
                if (filterRowActions && categoriesToShow != null && categoriesToShow.Length > 0)
                {
                    foreach (DecisionsFramework.ServiceLayer.Actions.ActionHeader ah in actionHeaders ?? new DecisionsFramework.ServiceLayer.Actions.ActionHeader[0])
                        if (categoriesToShow.Contains(ah.Category))
                            actionsDictionary.Add(ah.ActionUniqueName, ah);
                }
                #endregion

                #region Start.Feature: Show only specific Actions
                if (filterRowActionsByName && actionsToShow != null && actionsToShow.Length > 0)
                {
                    foreach (DecisionsFramework.ServiceLayer.Actions.ActionHeader ah in actionHeaders ?? new DecisionsFramework.ServiceLayer.Actions.ActionHeader[0])
                        if (actionsToShow.Contains(ah.Name) && !actionsDictionary.ContainsKey(ah.ActionUniqueName))
                            actionsDictionary.Add(ah.ActionUniqueName, ah);
                }
                #endregion

                if (filterRowActions || filterRowActionsByName)
                {
                    actionHeaders = actionsDictionary.Values.ToArray();
                }

                // Null preview text and null headers become empty values, so consumers always
                // receive non-null text and arrays.
                rra = new ReportRowActions(row, row.EntityActions[0], previewText ?? string.Empty, actionHeaders ?? new DecisionsFramework.ServiceLayer.Actions.ActionHeader[0]);
            }

            return rra;
        }

        #region Full multiple rows load

        /// <summary>
        /// Loads group actions and entities for a rows.
        /// This static method is used to load actions for multiple selected objects.
        /// </summary>
        internal static GroupActionInfo LoadReportRowsActions(ReportRow[] rows, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow)
        {
            // An empty row set returns null before any service call.
            if (rows.IsEmpty()) return null;

            // Every link of every row is collected, so Count counts links rather than rows.
            // Example: rows with 2, 1 and null links give 3 entities and Count 3.
            List<EntityTypeAndId> entities = new List<EntityTypeAndId>();
            foreach (ReportRow row in rows)
                if (row.EntityActions != null)
                    foreach (EntityReportAction entityRow in row.EntityActions)
                        entities.Add(new EntityTypeAndId() { EntityId = entityRow.EntityID, EntityTypeName = entityRow.EntityTypeName });
                    
            // One service call covers all entities, instead of a call per row.
            GroupAction[] groupActions = SilverServices.FolderService.GetGroupActionsForEntities(SilverServices.Context, new DecisionsFramework.ServiceLayer.Actions.EntityActionType[] { DecisionsFramework.ServiceLayer.Actions.EntityActionType.RuntimeControlsAction }, entities.ToArray());
           
            Dictionary<string, GroupAction> actionsDictionary = new Dictionary<string, GroupAction>();

            #region Start.Feature: Show only Specific categories
            if (filterRowActions && categoriesToShow != null && categoriesToShow.Length > 0)
            {
                // When filtering, group actions with a null Action are dropped. With both flags
                // off they pass through unchanged.
                foreach (GroupAction ga in groupActions ?? new GroupAction[0])
                    if (ga.Action != null)
                    {
                        if (categoriesToShow.Contains(ga.Action.Category))
                            actionsDictionary.Add(ga.Action.ActionUniqueName, ga);
                    }
            }
            #endregion

            #region Start.Feature: Show only specific Actions
            if (filterRowActionsByName && actionsToShow != null && actionsToShow.Length > 0)
            {
                foreach (GroupAction ga in groupActions ?? new GroupAction[0])
                {
                    if (ga.Action != null)
                    {
                        if (actionsToShow.Contains(ga.Action.Name) && !actionsDictionary.ContainsKey(ga.Action.ActionUniqueName))
                            actionsDictionary.Add(ga.Action.ActionUniqueName, ga);
                    }
                }
            }
            #endregion

            if (filterRowActions || filterRowActionsByName)
            {
                groupActions = actionsDictionary.Values.ToArray();
            }

            return new GroupActionInfo() { Actions = groupActions, Count = entities.Count };
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Loads row action for multiple rows data row.
        /// This includes both single and multiple rows. Multiple rows queries a service optimized for speed.
        /// </summary>
        private void LoadRowsActions(ReportRow[] rows, object targetItem, RowActionsLoadedHandler refreshHandler, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow)
        {
            // Stamped before any work starts, so an older worker that finishes later sees a newer
            // stamp and discards its result.
            loaderTimeStamp = DateTime.Now;

            #region Setup Filters
            this.filterRowActions = filterRowActions;
            this.categoriesToShow = categoriesToShow;
            this.filterRowActionsByName = filterRowActionsByName;
            this.actionsToShow = actionsToShow;
            #endregion

            // On the UI thread the work moves to a background thread. Elsewhere it runs inline.
            // The stamp passed in is taken after loaderTimeStamp, so a request never counts as
            // stale against its own stamp.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                DecisionsFramework.SL.SilverDispatcher.StartSafeThread<ReportRow[], DateTime, object, RowActionsLoadedHandler>(LoadActionsAsync, rows, DateTime.Now, targetItem, refreshHandler);
            else
                LoadActionsAsync(rows, DateTime.Now, targetItem, refreshHandler);
        }

        /// <summary>
        /// Method that does the actual work. 
        /// </summary>
        private void LoadActionsAsync(ReportRow[] rows, DateTime timeStamp, object targetItem, RowActionsLoadedHandler refreshHandler)
        {
            if (rows == null || rows.Length == 0) return;

            FolderServiceClient fsc = new FolderServiceClient();

            // One row takes the per-row path, with preview and filtered actions. Several rows take
            // a single group-actions call, and the category and name filters are applied there
            // too.
            if (rows.Length == 1)
            { //load for single row
                // The single row takes the per-row loader and the handler receives only that row's
                // actions.
                Action dispatcherCode = null;
                ReportRowActions reportRowActions = LoadReportRowActions(rows[0], filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow);
                // The staleness check comes after the service calls, so a slow request overtaken
                // by a newer one is dropped here.
                if (this.loaderTimeStamp > timeStamp) return;
                //call back dispatcher 
                if (reportRowActions != null)
                {
                    if (dispatcherCode == null)
                        dispatcherCode = () =>
                        {
                            refreshHandler(reportRowActions, null, 0, targetItem);
                        };
                    // The handler runs through the dispatcher rather than directly on the worker
                    // thread.
                    DecisionsFramework.SL.SilverDispatcher.Send(dispatcherCode);
                }
            }
            else
            { //load for multiple rows
                // Rebuilds the entity list only for its count, which is the number of entity links
                // and matches GroupActionInfo.Count. The handler is called even when the group
                // actions are null.
                List<EntityTypeAndId> entities = new List<EntityTypeAndId>();
                foreach (ReportRow row in rows)
                    if (row.EntityActions != null)
                        foreach (EntityReportAction entityRow in row.EntityActions)
                            entities.Add(new EntityTypeAndId() { EntityId = entityRow.EntityID, EntityTypeName = entityRow.EntityTypeName });

                GroupActionInfo groupInfo = LoadReportRowsActions(rows, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow);
                var groupActions = groupInfo != null ? groupInfo.Actions : null;
                
                if (this.loaderTimeStamp > timeStamp) return;
                //call back dispatcher 
                DecisionsFramework.SL.SilverDispatcher.Send(() =>
                { 
                    refreshHandler(null, groupActions, entities.Count, null);
                });
            }
        }
        
        #endregion
    }

    /// <summary>
    /// Pairs the filtered group actions with the number of entity links they were requested for.
    /// </summary>
    internal class GroupActionInfo
    {
        internal GroupAction[] Actions { get; set; }
        internal int Count { get; set; }
    }
}
