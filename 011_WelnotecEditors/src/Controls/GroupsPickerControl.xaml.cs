/*
 * Keeps a list box of group names alongside a List of Group objects. Names come from an
 * EntityPickerDialog limited to the Group type, or from SetList. Each add or remove updates the
 * list box at once, raises OnAdd or OnRemove, and starts a lookup by name on a background thread.
 * That lookup changes the groups list only later, through SilverDispatcher.Send, so Groups can lag
 * behind the list box for a moment.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.SL;
using Welnotec.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Editors.Controls
{
    public partial class GroupsPickerControl : UserControl
    {
        private SilverWindow window;
        private EntityPickerDialog groupPickerDialog;

        private string sessionID;
        private String[] filters;

        /// <summary>
        /// Mirrors lstGroups by name, but is updated asynchronously by AddGroup and RemoveGroup.
        /// </summary>
        private List<Group> groups = new List<Group>();

        public Group[] Groups
        {
            get
            {
                // Returns a new array, so callers cannot change the internal list through it.
                return groups.ToArray();
            }
            set
            {
                // SetList appends and never clears, so setting Groups twice shows both sets.
                SetList(value);
            }
        }

        public string SessionID
        {
            get
            {
                return sessionID;
            }
            set
            {
                sessionID = value;
            }
        }

        /// <summary>
        /// Passed to the EntityPickerDialog each time the add window opens.
        /// </summary>
        public string[] Filters
        {
            get
            {
                return filters;
            }
            set
            {
                filters = value;
            }
        }

        public event EventHandler OnAdd;
        public void InvokeOnAdd(EventArgs e)
        {
            // Copied to a local before the null check, so an unsubscribe between the check and the
            // call cannot leave a null delegate to invoke.
            EventHandler eh = OnAdd;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        public event EventHandler OnRemove;
        public void InvokeOnRemove(EventArgs e)
        {
            EventHandler eh = OnRemove;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        public GroupsPickerControl()
        {
            InitializeComponent();
        }

        public void SetList(Group[] grps)
        {
            if (grps != null)
                groups.AddRange(grps);

            if (grps != null && grps.Length > 0)
            {
                foreach (var grp in grps)
                {
                    if (grp != null)
                        this.lstGroups.Items.Add(grp.EntityName);
                }
            }
        }

        public void AddGroupToList(string GroupName)
        {
            SilverDispatcher.StartThread(delegate
            {
                // The lookup result goes to AddGroup without a null check, so groups can hold
                // nulls; SetList and RemoveGroup skip nulls.
                Group group = SilverServices.CommonActionService.GetByGroupName(GroupName);
                SilverDispatcher.Send(delegate
                {
                    AddGroup(group);
                });
            });
        }
        public void RemoveGroupFromList(string GroupName)
        {
            SilverDispatcher.StartThread(delegate
            {
                Group group = SilverServices.CommonActionService.GetByGroupName(GroupName);
                SilverDispatcher.Send(delegate
                {
                    RemoveGroup(group);
                });
            });
        }

        void AddGroup(Group gop)
        {
            groups.Add(gop);
        }

        void RemoveGroup(Group gop)
        {
            if (gop == null)
                return;
            // Removes only the first group with a matching GroupId; the break right after Remove
            // stops the foreach before it would move on over a changed list, which would throw.
            foreach (Group g in groups)
            {
                if (g != null && g.GroupId == gop.GroupId)
                {
                    groups.Remove(g);
                    break;
                }
            }
        }

        private void bn_AddWindow(object sender, RoutedEventArgs e)
        {
            // Limits the picker to entities whose type name is the full name of Group.
            groupPickerDialog = new EntityPickerDialog(
                new DecisionsFramework.ServiceLayer.Services.Folder.EntityTypeInfo[] { new DecisionsFramework.ServiceLayer.Services.Folder.EntityTypeInfo() { EntityTypeName = typeof(Group).FullName } },
                 Filters,
                 null
                 );
            groupPickerDialog.Closed += new EventHandler(groupPickerDialog_Closed);
            groupPickerDialog.Show();
        }

        private void groupPickerDialog_Closed(object sender, EventArgs e)
        {
            // DialogResult is a nullable bool, so this also treats null as not accepted.
            if (groupPickerDialog.DialogResult == true)
            {
                var entityName = groupPickerDialog.GetPickedEntityName();
                // Duplicates are detected by name in the list box only; an empty name is ignored.
                if (!String.IsNullOrEmpty(entityName) && !this.lstGroups.Items.Contains(entityName))
                {
                    this.lstGroups.Items.Add(entityName);
                    AddGroupToList(entityName);
                    // Raised before the background lookup has added the Group object.
                    InvokeOnAdd(null);
                }
            }
        }

        private void bn_Remove(object sender, RoutedEventArgs e)
        {
            if (this.lstGroups.SelectedItem != null)
            {
                // The lookup uses the selected item's text, read before the item is removed from
                // the list box on the next line.
                RemoveGroupFromList(this.lstGroups.SelectedItem.ToString());
                this.lstGroups.Items.Remove(this.lstGroups.SelectedItem);
                InvokeOnRemove(null);
            }
        }
    }
}
