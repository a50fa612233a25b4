/*
 * Builds the context menu for a group of report rows off the UI thread and delivers it back on the
 * UI thread through events. Either constructor stores the filter settings and a ReportRow array,
 * and the caller subscribes to ItemsLoaded and ErrorLoadingItems before calling LoadAsync.
 * LoadAsync fetches the rows' group actions with ReportRowsActionsLoader, then uses
 * SilverDispatcher.Send to build the menu items and raise ItemsLoaded. Any exception from the
 * fetch is passed to ErrorLoadingItems the same way.
 */
using System;
using System.Linq;
using System.Windows;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions;

namespace Welnotec.Controls.ReportDesigner
{
    public sealed class GroupReportRowsContextMenuLoader : IContextMenuItemsLoader
    {
        private DependencyObject host;

        private ReportRow[] rows;
        private string folderId;
        private bool filterRowActions;
        private string[] categoriesToShow;
        private bool filterRowActionsByName;
        private string[] actionsToShow;

        /// <summary>
        /// Shared by both public constructors. Null category or action lists become empty arrays,
        /// so the actions loader always receives non-null filter arrays.
        /// </summary>
        private GroupReportRowsContextMenuLoader(string folderId, bool filterRowActions, string[] categoriesToShow, bool filterRowActionsByName, string[] actionsToShow, DependencyObject host)
        {
            this.host = host;

            this.folderId = folderId;
            this.filterRowActions = filterRowActions;
            this.categoriesToShow = categoriesToShow ?? new string[0];
            this.filterRowActionsByName = filterRowActionsByName;
            this.actionsToShow = actionsToShow ?? new string[0];
        }

        public GroupReportRowsContextMenuLoader(ReportRowItem[] rows,
            string folderId,
            bool filterRowActions,
            string[] categoriesToShow,
            bool filterRowActionsByName,
            string[] actionsToShow,
            DependencyObject host)
            : this(folderId, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow, host)
        {
            // Only EntityActions and PreviewText are copied into each new ReportRow, and the other
            // ReportRow members keep their defaults. A null rows array throws from Select.
            this.rows = rows
                .Select(item => new ReportRow() { EntityActions = item.EntityActions, PreviewText = item.PreviewText })
                .ToArray();
        }

        public GroupReportRowsContextMenuLoader(ReportRow[] rows,
            string folderId,
            bool filterRowActions,
            string[] categoriesToShow,
            bool filterRowActionsByName,
            string[] actionsToShow,
            DependencyObject host)
            : this(folderId, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow, host)
        {
            this.rows = rows;
        }

        public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;

        public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;

        public void LoadAsync()
        {
            // When called on the UI thread, the method hands itself to
            // SilverDispatcher.StartThread and returns at once, so the actions fetch below does
            // not run on the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(LoadAsync);
                return;
            }

            try
            {
                GroupActionInfo reportRowsActions = ReportRowsActionsLoader.LoadReportRowsActions(rows, filterRowActions, categoriesToShow, filterRowActionsByName, actionsToShow);
                // A null result from the loader is treated like an empty action set.
                GroupAction[] actions = reportRowsActions != null ? reportRowsActions.Actions : new GroupAction[0];

                // Building the items and raising ItemsLoaded happen inside Send, so subscribers
                // receive the items through the dispatcher rather than on the loading thread.
                SilverDispatcher.Send(x =>
                {
                    bool navNewWindow = host != null ? host.ShouldNavigateInNewWindow() : false;

                    // reportRowsActions.Count is read only when actions is non-empty, which means
                    // the loader returned a non-null result.
                    ContextMenuItem[] entityActions = actions == null || actions.Length == 0
                        ? null
                        : ContextMenuItemsBuilder.BuildGroupActions(actions, reportRowsActions.Count, folderId);

                    // An empty or missing result still yields a one-item menu: a disabled "no
                    // actions" entry, so the menu is never blank.
                    if (entityActions == null || entityActions.Length == 0)
                        entityActions = new[] { new ContextMenuItem("no actions") { Disabled = true } };

                    if (ItemsLoaded != null)
                        ItemsLoaded(this, entityActions);
                }, actions);
            }
            catch (Exception exception)
            {
                // Errors are marshalled through the dispatcher like results. With no subscriber to
                // ErrorLoadingItems, the exception is dropped.
                SilverDispatcher.Send(x =>
                {
                    if (ErrorLoadingItems!=null) ErrorLoadingItems(this, x);
                }, exception);
            }
        }
    }
}
