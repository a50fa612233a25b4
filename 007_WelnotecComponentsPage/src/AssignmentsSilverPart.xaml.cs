/*
 * Shows the assignments in the page's folder as entity names with their assignees, in one of two
 * views: current assignments, or all assignment entities in the folder. InitializePart stores the
 * folder id and loads the current view, and each folder-change notification reloads the current
 * view as well. BindAssignments makes the service calls on a background thread and hands the
 * finished list to the UI thread, where it also restyles the two labels to mark the active view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework;
using DecisionsFramework.Data.DataStore.Queries;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Assignments;
using DecisionsFramework.ServiceLayer.Services.Assignments.EntityData;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Themes;
using DecisionsFramework.ServiceLayer.Services.ResourceAllocation;
using DecisionsFramework.SL;

namespace Welnotec.Components.Page
{
    public partial class AssignmentsSilverPart : SilverPart
    {
        /// <summary>
        /// Set by InitializePart; while it is empty, BindAssignments does nothing and the list
        /// keeps what it showed before.
        /// </summary>
        private string folderId;
        /// <summary>
        /// Assignment state passed to the service for the current view.
        /// </summary>
        const string STATE_CURRENT = "Current";
        public AssignmentsSilverPart()
        {
            InitializeComponent();
            // Any message on the folder bus reloads the current view, even when the all view is
            // showing.
            NotificationBusUtils.AddListener<FolderChangedMessage>(
                this,
                KnownNotificationBuses.FolderNotificationBus,
                OnFolderChanged);
        }

        void OnFolderChanged(FolderChangedMessage message)
        {
            UpdateList();
        }
        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            folderId = context.FolderId;
            this.HideTitleBar = true;

            // In design mode nothing is loaded and the content ignores clicks.
            if (!IsInDesignMode)
                UpdateList();
            else
                this.LayoutRoot.IsHitTestVisible = false;
        }
       
        private void UpdateList()
        {
            BindAssignments(true);
        }

        private void BindAssignments(bool isCurrent)
        {

            SilverDispatcher.StartThread(
            delegate()
            {
                if (!string.IsNullOrEmpty(folderId))
                {
                    var list = new List<AssignmentResult>();
                    if (isCurrent)
                    {
                        var assignments = SilverServices.AssignmentService.GetAssignmentsInFolderByAssignmentState(SilverServices.Context, folderId, STATE_CURRENT);
                        // A null result counts as no assignments, so the list is still replaced
                        // with an empty one.
                        assignments = assignments ?? new DecisionsFramework.ServiceLayer.Services.Assignments.Assignment[] { };
                        foreach (DecisionsFramework.ServiceLayer.Services.Assignments.Assignment assignment in assignments)
                        {
                            AssignmentResult item = new AssignmentResult();
                            item.Name = assignment.EntityName;
                            // For example, " ann,bob,,cy " is trimmed and split into ann, bob and
                            // cy; spaces after commas stay on the names.
                            item.Assignments = assignment.AllAssignments == null ? null :
                            assignment.AllAssignments.Trim().Split(new char[] { ',' },
                            StringSplitOptions.RemoveEmptyEntries);
                            list.Add(item);
                        }
                    }
                    else
                    {
                        var folderData = SilverServices.FolderService.GetFolderEntitySummaries(SilverServices.Context, folderId);
                        if (folderData != null)
                        {
                            // The all view keeps only folder entries whose type name is the full
                            // name of Assignment, then takes each assignment from the entry's
                            // entity data and skips entries that have none.
                            var assignmentsData = folderData.Where(f => f.EntityFullTypeName == typeof(DecisionsFramework.ServiceLayer.Services.Assignments.Assignment).FullName).ToArray();
                            if (assignmentsData.Length > 0)
                            {
                                foreach (DecisionsFramework.ServiceLayer.Services.Folder.FolderEntitySummaryData f in assignmentsData)
                                {
                                    DecisionsFramework.ServiceLayer.Services.Assignments.Assignment assignment = f.EntityData != null
                                        ? f.EntityData.OutputValue as DecisionsFramework.ServiceLayer.Services.Assignments.Assignment
                                        : null;
                                    if (assignment != null)
                                    {
                                        AssignmentResult item = new AssignmentResult();
                                        item.Name = assignment.EntityName;
                                        // Split without dropping empty parts, so "ann,,bob" gives
                                        // ann, an empty name and bob; a null or empty AssignedTo
                                        // gives null.
                                        item.Assignments = string.IsNullOrEmpty(f.AssignedTo) ? null : f.AssignedTo.Split(',');

                                        list.Add(item);
                                    }

                                }
                            }
                        }
                    }

                    SilverDispatcher.Send(
                   delegate()
                   {
                       // Runs on the UI thread; the label given the active style key marks the
                       // view just loaded.
                       this.itemsControl.ItemsSource = list;

                       if (isCurrent)
                       {
                           ThemeManager.SetStyleKey(this.tbAll, "AssignmentLabelInActiveTextBlock");
                           ThemeManager.SetStyleKey(this.tbCurrent, "AssignmentLabelActiveTextBlock");
                       }
                       else
                       {
                           ThemeManager.SetStyleKey(this.tbAll, "AssignmentLabelActiveTextBlock");
                           ThemeManager.SetStyleKey(this.tbCurrent, "AssignmentLabelInActiveTextBlock");
                       }
                   });
                }
            });

        }

        /// <summary>
        /// The two label handlers only choose the view; loading follows the same background path as
        /// UpdateList.
        /// </summary>
        private void hlbAll_Click(object sender, RoutedEventArgs e)
        {
            BindAssignments(false);
        }

        private void hlbCurrent_Click(object sender, RoutedEventArgs e)
        {
            BindAssignments(true);
        }
    }
}
