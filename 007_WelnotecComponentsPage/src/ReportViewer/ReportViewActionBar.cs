/*
 * Mirrors the action list of a report viewer on the same page surface into this actions bar.
 * Outside design mode, Initialize picks one ReportViewerPart and subscribes to its grid's row
 * selection and to its single-row and multi-row action-loaded events; UIDispose removes those
 * subscriptions. Each handler stores either per-row action headers or group actions, clears the
 * other kind, records the entity type and id, and calls InitializePart(folderId) to rebuild the
 * bar. The GetActions, GetGroupActions, EntityTypeName and EntityId overrides return whatever the
 * last handler stored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using Welnotec.Components.Page.ReportViewer;
using DecisionsFramework.ServiceLayer.Services.Folder;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Utilities;
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.LocalServices;
using Welnotec.Controls.ReportDesigner;

namespace Welnotec.Components.Page.ReportViewer
{
    public class ReportViewActionBar : ActionsBar
    {
        private ReportViewerPart rvsp;

        [RequiredProperty("Actions source is required")]
        [SelectStringEditor("ReportViewers", SelectStringEditorType.Plain, true)]
        [PropertyClassification(0, "Actions Source", "Display Info")]
        [WritableValue]
        public string ActionsSource { get; set; }

        /// <summary>
        /// When true, OnRowActionsLoaded always rebuilds, even for the same entity with the same
        /// number of actions.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Actions Source", "Do Not Reload Actions")]
        public bool ReloadActions { get; set; }

        [PropertyHidden]
        public string[] ReportViewers 
        {
            get
            {
                // Feeds the "ReportViewers" string editor on ActionsSource with the component
                // names of all ReportViewerParts in the surface tree; it yields an empty list when
                // Container is null.
                IEnumerable<ISilverFormComponent> allChildren = Surface.RootContainer.EnumerateChildrenAndSelf();
                return Container == null ? new string[] { } :
                    allChildren.OfType<ReportViewerPart>().Select(r => r.ComponentName).ToArray();
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            if (IsInDesignMode)
                return;

            IEnumerable<ISilverFormComponent> allChildren = Surface.RootContainer.EnumerateChildrenAndSelf();
           
            // An empty ActionsSource takes the first viewer found; otherwise the first viewer
            // whose ComponentName matches. With no match nothing is subscribed, and the bar keeps
            // its empty action arrays.
            rvsp = allChildren.OfType<ReportViewerPart>().FirstOrDefault(r => string.IsNullOrEmpty(ActionsSource) || r.ComponentName == ActionsSource);
            if (rvsp == null)
                return;

            rvsp.grid.SelectedRowChanged += UpdateActions;
            rvsp.SelectedRowActionsLoaded += OnRowActionsLoaded;
            rvsp.SelectedRowsActionsLoaded += OnRowsActionsLoaded;
        }

        protected override void UIDispose(bool disposing)
        {
            base.UIDispose(disposing);

            if (rvsp == null)
                return;

            // The grid handler is removed only while the grid still exists; the two part-level
            // events are removed in either case.
            if (rvsp.grid != null)
                rvsp.grid.SelectedRowChanged -= UpdateActions;

            rvsp.SelectedRowActionsLoaded -= OnRowActionsLoaded;
            rvsp.SelectedRowsActionsLoaded -= OnRowsActionsLoaded;
        }

        private void OnRowsActionsLoaded(object sender, RowsActionsEventArgs e)
        {
            // Keeps only group actions whose handler class name resolves to a type implementing
            // IMultipleActionHandler. Actions with no handler, no class name or an unresolvable
            // type are dropped, and single-row actions are cleared so only the group list shows.
            currentGroupActions = e.Actions
                .Where(groupAction =>
                {
                    if (groupAction.Action.SilverLightActionHandler == null || groupAction.Action.SilverLightActionHandler.ClassName == null)
                        return false;

                    Type type = TypeUtilities.FindTypeByFullName(groupAction.Action.SilverLightActionHandler.ClassName);
                    if (type == null || !typeof(IMultipleActionHandler).IsAssignableFrom(type))
                        return false;
                    return true;
                }).ToArray();
            currentActions = new ActionHeader[0];
            InitializePart(folderId);
        }

        private void OnRowActionsLoaded(object sender, RowActionsEventArgs e)
        {
            // Skips the rebuild when the entity is unchanged, ReloadActions is false, and the
            // action count matches. Example: the same entity id and type with 3 headers before and
            // 3 now returns early, even if the headers themselves differ.
            if (this.entityId == e.EntityId && this.entityTypeName == e.EntityTypeName && !ReloadActions)
            {
                if (currentActions != null && e.ActionHeaders != null && currentActions.Length == e.ActionHeaders.Length)
                {
                    return;
                }
            }

            currentActions = e.ActionHeaders;
            entityTypeName = e.EntityTypeName;
            entityId = e.EntityId;
            // Clears any group actions from a previous multi-row selection.
            currentGroupActions = new GroupAction[0];
            InitializePart(folderId);
        }

        protected override string EntityTypeName
        {
            get { return entityTypeName; }
        }

        protected override string EntityId
        {
            get { return entityId; }
        }

        

        private void UpdateActions(ReportRowItem reportRowItem)
        {
            currentActions = reportRowItem != null ? reportRowItem.RowActionHeaders : new ActionHeader[0];
            // The entity type and id come from the first EntityActions entry. A null row clears
            // actions, type and id, which leaves an empty bar.
            entityTypeName = reportRowItem != null ? reportRowItem.EntityActions[0].EntityTypeName : null;
            entityId = reportRowItem != null ? reportRowItem.EntityActions[0].EntityID : null;
            currentGroupActions = new GroupAction[0];

            InitializePart(folderId);
        }

        protected override IEnumerable<ActionHeader> GetActions(string someId)
        {
            return currentActions;
        }


        protected override GroupAction[] GetGroupActions()
        {
            return currentGroupActions;
        }

        /// <summary>
        /// Both arrays start empty, so the bar has an empty list before any viewer event arrives.
        /// </summary>
        private ActionHeader[] currentActions = new ActionHeader[0];

        private GroupAction[] currentGroupActions = new GroupAction[0];
        private string entityTypeName;
        private string entityId;
    }
}
