/*
 * Loads context-menu items for a single report row away from the UI thread and reports the outcome
 * through events. LoadAsync called on the UI thread restarts itself on a new thread and returns at
 * once. There it fetches the row's actions with the configured category and name filters. It then
 * builds menu items for the first entity action inside a callback passed to SilverDispatcher.Send
 * and raises ItemsLoaded. Failures raise ErrorLoadingItems instead, so handlers must be attached
 * before calling LoadAsync.
 */
using System;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.SL;

namespace Welnotec.Controls.ReportDesigner
{
    public sealed class ReportRowContextMenuLoader : IContextMenuItemsLoader
    {
        private readonly DependencyObject host;
        private readonly ReportRow row;
        private readonly string folderId;
        private readonly bool filterRowActions;
        private readonly string[] categoriesToShow;
        private readonly bool filterRowActionsByName;
        private readonly string[] actionsToShow;

        private ReportRowContextMenuLoader(string folderId, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow, DependencyObject host)
        {
            this.host = host;
            this.folderId = folderId;
            this.filterRowActions = filterRowActions;
            // Null filter arrays become empty arrays, so the action loader never receives null.
            this.categoriesToShow = categoriesToShow ?? new string[0];
            this.filterRowActionsByName = filterRowActionsByName;
            this.actionsToShow = actionsToShow ?? new string[0];
        }

        public ReportRowContextMenuLoader(ReportRowItem row, string folderId, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow, DependencyObject host)
            : this(folderId, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow, host)
        {
            // Only the entity actions and preview text are copied from the row item into the new
            // ReportRow.
            this.row = new ReportRow
                           {
                               EntityActions = row.EntityActions,
                               PreviewText = row.PreviewText
                           };
        }

        public ReportRowContextMenuLoader(ReportRow row, string folderId, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow, DependencyObject host)
            : this(folderId, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow, host)
        {
            this.row = row;
        }

        public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;
        public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;

        public void LoadAsync()
        {
            // The real work happens in the second call, on the started thread, where this check is
            // false.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(LoadAsync);
                return;
            }

            try
            {
                var actions = ReportRowsActionsLoader.LoadReportRowActions(row, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow);
                // A null result is treated as having no headers.
                var headers = actions != null ? actions.ActionHeaders : new DecisionsFramework.ServiceLayer.Actions.ActionHeader[0];

                SilverDispatcher.Send(x =>
                {
                    var isNewWindow = host != null && host.ShouldNavigateInNewWindow();
                    // Menu building runs only when headers exist, and it then reads
                    // EntityActions[0]. A row that returns headers must therefore carry at least
                    // one entity action. With no host, isNewWindow is false.
                    var menuActions = headers == null || headers.Length == 0
                                          ? null
                                          : ContextMenuItemsBuilder.BuildActions(x, row.EntityActions[0].EntityTypeName,
                                                                    row.EntityActions[0].EntityID, folderId, false,
                                                                    true, isNewWindow);
                    
                    // When nothing is built, a single disabled "no actions" entry replaces it, so
                    // ItemsLoaded is never given an empty or null array.
                    if (menuActions == null || menuActions.Length == 0)
                        menuActions = new[] { new ContextMenuItem("no actions") { Disabled = true } };

                    if (ItemsLoaded != null)
                        ItemsLoaded(this, menuActions);
                }, headers);
            }
            catch (Exception e)
            {
                // The exception arrives as x. Nothing is rethrown, so the subscribed handler is
                // the only place a failure shows up.
                SilverDispatcher.Send(x => 
                {
                    if (ErrorLoadingItems != null)
                        ErrorLoadingItems(this, x);
                }, e);
            }
        }
    }
}
