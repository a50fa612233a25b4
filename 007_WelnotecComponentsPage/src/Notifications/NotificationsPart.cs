/*
 * Shows the current user's notification subscriptions for the page's folder in a list box and lets
 * the user add, edit or remove them. The rows come from the cached folder view data entry named
 * "Notify" when it is present, or otherwise from the notification service, which supplies default
 * subscriptions and folder subscriptions. Entries whose type is in ExcludeNotificationTypes are
 * filtered out. Service calls run on background threads through SilverDispatcher.StartThread or
 * StartSafeThread, and results are passed back with SilverDispatcher.Send before any control is
 * touched. In runtime or preview, InitializePart subscribes to folder changes, hooks the row click
 * handler and binds; in any other state the layout is made non-interactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.Notifications;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.SL;
using NorbeTix.UI.Actions;

namespace Welnotec.Components.Page.Notifications
{
    public partial class NotificationsPart : SilverPart
    {
        /// <summary>
        /// Backing store for ExcludeNotificationTypes; it stays null until the property is first
        /// assigned.
        /// </summary>
        private string[] excludeTypes;

        /// <summary>
        /// Filled in the background by GetAllTypes with every notification type name; the
        /// StringList attribute on ExcludeNotificationTypes names this property.
        /// </summary>
        [PropertyHidden]
        public string[] AllNotificationTypes { get; set; }

        [WritableValue]
        [PropertyClassification(new string[] { "Notifications Settings" }, "Exclude Notification Types", 0)]
        [StringList("AllNotificationTypes")]
        public string[] ExcludeNotificationTypes
        {
            get
            {
                // Except and Aggregate in GetFromServices, BindData and the dialogs consume this
                // directly, so a null store is returned as an empty array, which excludes nothing.
                if (excludeTypes == null) return new string[0];
                return excludeTypes;
            }
            set
            {
                    // The value is stored as given, null included; the getter handles null.
                    excludeTypes = value;
                    OnPropertyChanged("ExcludeNotificationTypes");
            }
        }
        public NotificationsPart()
        {

            InitializeComponent();
            // Starts the type fetch without waiting, so AllNotificationTypes stays unset until the
            // background call returns.
            GetAllTypes();
        }

        private void GetAllTypes()
        {
            SilverDispatcher.StartThread(() =>
            {
                // Runs off the UI thread and keeps only each type's EntityName.
                var types = SilverServices.NotificationService.GetNotificationTypes(SilverServices.Context).Select(type => type.EntityName).ToArray();
                // Assigned on the UI thread.
                SilverDispatcher.Send(() => { AllNotificationTypes = types; });
            }); 
        }


        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            switch (EnvironmentState)
            {
                case SilverEnvironmentState.Runtime:
                case SilverEnvironmentState.Preview:
                    SubscribeToNotificationBusEvents();
                    InitializeNotificationsPart();
                    break;
                default:
                    // Outside runtime and preview no listener or data is set up, and the list
                    // cannot be clicked.
                    LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }

        private void InitializeNotificationsPart()
        {
            // The handler is added on each InitializePart call in runtime or preview.
            notificationsListBox.SubItemClicked += notificationsListBox_SubItemClicked;
            BindData();
        }

        protected override void SubscribeToNotificationBusEvents()
        {
            // A folder change reloads the list off the UI thread. LoadNotifications refreshes the
            // cached "Notify" entry before rebinding.
            NotificationBusUtils.AddListener<FolderChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, message => SilverDispatcher.StartSafeThread(() => LoadNotifications(message)));
        }

        void notificationsListBox_SubItemClicked(object sender, RoutedEventArgs e)
        {
            var itemButton = sender as Button;
            // The button's DataContext is the Notify row it belongs to; anything else returns
            // early.
            var notifications = itemButton.DataContext as Notify;
            if (notifications == null)
            {
                return;
            }

            if (itemButton != null)
            {
                // The action lookup is a service call, so it runs in the background and keeps only
                // actions in the "Do Not Notify" category.
                SilverDispatcher.StartThread(() =>
                {
                    //get some actions
                    ActionHeader[] actionTypes = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(
                        SilverServices.Context,
                        new EntityActionType[] { EntityActionType.ActionToEntity },
                        typeof(Notification).FullName, notifications.Notification.NotificationID)
                        .Where(action => action.Category == "Do Not Notify").ToArray();

                    //we'll send back 
                    SilverDispatcher.Send(() =>
                    {


                        // Menu items are built from those actions and scoped to this
                        // notification's ID and the page's folder.
                        var items = ContextMenuItemsBuilder.BuildActions(actionTypes, typeof (Notification).FullName,
                                                                       notifications.Notification.NotificationID,
                                                                       Context.FolderId);
                        List<ContextMenuItem> menuItems = new List<ContextMenuItem>();
                        menuItems.AddRange(items);

                        // Only folder subscriptions (isnotDefault true in GetFromServices) get
                        // Edit and Remove; default ones get only the service actions.
                        if (notifications.isnotDefault)
                        {
                            ContextMenuItem item = new ContextMenuItem("Edit", EditNotification) { Tag = notifications.Notification };
                            menuItems.Add(item);

                            ContextMenuItem removeitem = new ContextMenuItem("Remove", RemoveNotification) { Tag = notifications.Notification };
                            menuItems.Add(removeitem);
                        }
                        // With no actions and a default row, no menu appears.
                        if (menuItems.Count > 0)
                        {
                            ContextMenuView menu = new ContextMenuView(menuItems.ToArray())
                            {
                                Highlighted = true,
                                AutoCloseMenu = true,
                                AutoHideMenu = true
                            };
                            menu.ShowAtTop(itemButton);
                        }
                    });
                });
            }
        }
        /// <summary>
        /// Finds the entity action named "Delete" in the background, then runs it on the UI thread;
        /// First throws InvalidOperationException if no such action is returned.
        /// </summary>
        void RemoveNotification(ContextMenuItem item)
        {
            var data = item.Tag as Notification;
            SilverDispatcher.StartThread(()=>
            {
                var removeAction = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context,
                    new[] {EntityActionType.ActionToEntity},typeof (Notification).FullName, data.NotificationID)
                    .First(action => action.Name == "Delete");

                
                // Runs in the notification's own folder, not the page folder.
                SilverDispatcher.Send(()=> ActionHelper.ExecuteCommand(removeAction, SilverServices.Context, typeof (Notification).FullName, data.NotificationID, data.EntityFolderID));
            });
        }
        /// <summary>
        /// Re-reads the type list so the dialog offers the current types minus the excluded ones,
        /// prefilled from the clicked notification.
        /// </summary>
        void EditNotification(ContextMenuItem item)
        {
            var data = item.Tag as Notification;
            SilverDispatcher.StartThread(()=>
            {
                var existingTypes = SilverServices.NotificationService.GetNotificationTypes(SilverServices.Context).Select(type => type.EntityName).ToArray();
                // Except also drops duplicate names; for example, types {A, B, C} with {B}
                // excluded give {A, C}.
                var includedTypes = existingTypes.Except(ExcludeNotificationTypes).ToArray() ?? new string[0];
                // Sorted alphabetically for the dialog's type choice.
                Array.Sort(includedTypes);
                
                SilverDispatcher.Send(()=>
                {
                    //now, open up the edit dialog
                    var dialog = new EditNotificationToMeDialog(new NotifyToMeData()
                    {
                        AvailableTypes = includedTypes,
                        Enabled = data.Enabled,
                        NotificationID = data.NotificationID,
                        NotificationTypeName = data.NotificationTypeName,
                        NotificationModes = data.NotificationModes,
                        InFolderID = Context.FolderId
                    }) { WindowTitle = "Edit Notification To Me" };
                    dialog.Show();
                });
            });
            
        }

        /// <summary>
        /// Runs on a background thread after a folder change. If the cache already holds a non-null
        /// "Notify" entry, that entry is refreshed from the service. In every path BindData then
        /// rebinds.
        /// </summary>
        private void LoadNotifications(FolderChangedMessage message)
        {
            FolderViewData data = LocalServicesHelper.CachingService.GetFolderViewData(Context.FolderId);

            //there's no place to notify from
            if (data != null && data.FolderData != null)
            {
                DataPair[] pair = data.FolderData;
                // SingleOrDefault throws if the cached data holds more than one entry named
                // "Notify".
                DataPair dataPair = pair.SingleOrDefault(pai => pai.Name == "Notify");
                if (dataPair != null && dataPair.OutputValue != null)
                {
                    var notyfList = GetFromServices();
                    DataPair newData = new DataPair()
                    {
                        Name = "Notify",
                        OutputValue = notyfList.ToArray()
                    };
                    // The cached value is replaced only when Equals reports a difference.
                    bool isSame = dataPair.OutputValue.Equals(newData.OutputValue);
                    if (!isSame)
                    {
                        dataPair.OutputValue = newData.OutputValue;
                        // Writes the array back to the cached folder data.
                        data.FolderData = pair;
                    }
                }
            }
            // Called here off the UI thread, so BindData goes straight to reading.
            BindData();

        }

        /// <summary>
        /// this is supposed to bind to cached data...grab from services if needed.
        /// </summary>
        private void BindData()
        {
            // Called on the UI thread, it restarts itself on a background thread, so the cache
            // read and service calls never run on the UI; that second pass takes the else branch.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(BindData);
            }
            else
            {
                FolderViewData data = LocalServicesHelper.CachingService.GetFolderViewData(Context.FolderId);
                var listNotify = new List<Notify>();
                // A usable cached entry is filtered locally; otherwise GetFromServices is called,
                // and it already applies the exclusions.
                if (data != null && data.FolderData != null)
                {
                    //let's grab the data...probably there.
                    DataPair pair = data.FolderData.SingleOrDefault(pair1 => pair1.Name == "Notify");
                    // Each excluded type narrows the cached array in turn; for example, rows of
                    // types A, B and C with {B} excluded leave the A and C rows.
                    if (pair != null && pair.OutputValue != null)
                    {
                        //we get back and array of Notfies, lets create a list from that.
                        //Note that these may be in active....
                        listNotify.AddRange(ExcludeNotificationTypes.Aggregate(((Notify[])pair.OutputValue), (current, excludeNotificationType) => current.Where(exclude => exclude.Notification.NotificationTypeName != excludeNotificationType).ToArray()));
                    }
                    else
                    {
                        //get...set...return new data.
                        listNotify.AddRange(GetFromServices());
                    }
                }
                else
                {
                    //get..set..return the data
                    listNotify.AddRange(GetFromServices());

                }

                // ItemsSource must be set on the UI thread; it gets an array copy of the list.
                SilverDispatcher.Send(() =>
                {
                    notificationsListBox.ItemsSource = listNotify.ToArray();
                });

            }
        }
        /// <summary>
        /// Builds rows from the service for the included types: default subscriptions first
        /// (isnotDefault false), then this folder's subscriptions (isnotDefault true). A null or
        /// empty result adds nothing.
        /// </summary>
        private Notify[] GetFromServices()
        {

            //get all that we haven't excluded in "ExcludeNotificationTypes
            string[] existingTypes = SilverServices.NotificationService.GetNotificationTypes(SilverServices.Context).Select(type => type.EntityName).ToArray();
            string[] included = existingTypes.Except(ExcludeNotificationTypes).ToArray() ?? new string[0];
            
            List<Notify> notificationses = new List<Notify>();
            var defaultTypes = SilverServices.NotificationService.GetDefaultNotificationByTypes(Context.UserContext, included ?? new string[] { });
            if (defaultTypes != null && defaultTypes.Length > 0)
                Array.ForEach(defaultTypes, notification => notificationses.Add(new Notify() { Notification = notification, isnotDefault = false }));
            var actTypes = SilverServices.NotificationService.GetNotificationsInFolderByTypes(Context.UserContext, Context.FolderId, included ?? new string[] { });

            if (actTypes != null && actTypes.Length > 0)
                Array.ForEach(actTypes, notification => notificationses.Add(new Notify() { Notification = notification, isnotDefault = true }));
            return notificationses.ToArray();

        }

        /// <summary>
        /// Like EditNotification, but it opens a blank dialog for the page folder with Enabled
        /// preset to true.
        /// </summary>
        private void AddNotificationToMe_Click(object sender, RoutedEventArgs e)
        {
            SilverDispatcher.StartThread(()=>
            {
                var existingTypes = SilverServices.NotificationService.GetNotificationTypes(SilverServices.Context).Select(type => type.EntityName).ToArray();
                var includedTypes = existingTypes.Except(ExcludeNotificationTypes).ToArray() ?? new string[0];
                Array.Sort(includedTypes);
                SilverDispatcher.Send(()=>
                {
                    //now, open up the edit dialog
                    var dialog = new EditNotificationToMeDialog(new NotifyToMeData(Context.FolderId)
                    {
                        AvailableTypes = includedTypes,
                        Enabled = true,
                        InFolderID = Context.FolderId
                    }) { WindowTitle = "Add Notification To Me" };
                    dialog.Show();
                });
            });
            
        }
    }
}
