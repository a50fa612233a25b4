namespace Welnotec.Host
{
    using System.Collections.Generic;

    using DecisionsFramework.Design.Report;
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Services.Notifications;
    using DecisionsFramework.SL;
    using DecisionsFramework.Utilities;
    using DecisionsFramework.Utilities.Messaging;
    using NorbeTix.UI;
    using NorbeTix.UI.Actions;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Controls;

    /// <summary>
    /// Shows server notifications on the client, each with the utility actions of its related
    /// entities.
    /// </summary>
    public class NotificationsController
    {
        /// <summary>
        /// Notification bus for the notification messages from the backend.
        /// </summary>
        internal const string UI_NOTIFICATIONS_BUS = "UINotificationBus";

        /// <summary>
        /// Client events queue to register notification bus with.
        /// </summary>
        internal const string UI_NOTIFICATION_QUEUE = "UINotificationQueue";

        private FrontendNotificationsLayer notificationLayer;
        
        public NotificationsController()
        {
            this.notificationLayer = new FrontendNotificationsLayer();
        }

        /// <summary>
        /// Initializes the notifications.
        /// </summary>
        public void Initialize()
        {
            // The listener may be called on any thread, which is why the UI work below is passed
            // to the dispatcher.
            NotificationsHelper.Instance.SubscribeToNotificationBus<NotificationMessage>(UI_NOTIFICATIONS_BUS, this.OnNotificationReceived, MessageThreadOption.AnyThead);
            // Subscribing comes before registering the queue, so a message delivered to the bus
            // already has a listener to receive it.
            NorbeTix.UI.Core.ClientEventsHandler.Register(UI_NOTIFICATION_QUEUE, UI_NOTIFICATIONS_BUS);
        }
         
        /// <summary>
        /// Handles the NotificationMessage received.
        /// </summary>
        /// <param name="message">Received notification message.</param>
        private void OnNotificationReceived(NotificationMessage message)
        {
            // Action headers are fetched off the UI thread, one service call per related entity,
            // before any UI work starts.
            StorageList<EntityReportAction, ActionHeader[]> data = new StorageList<EntityReportAction,
                ActionHeader[]>();

            // Load all the action headers for all provided related entities (not the entity from this message).
            if (message.ActionEntities != null && message.ActionEntities.Length > 0)
            {
                foreach (var relatedEntity in message.ActionEntities)
                {
                    ActionHeader[] availableActions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(
                        SilverServices.Context,
                        new[] { EntityActionType.Utility },
                        relatedEntity.EntityTypeName,
                        relatedEntity.EntityID);

                    data.Add(relatedEntity, availableActions);
                }
            }

            // Menu items and the notification must be built on the UI thread; with no related
            // entities the notification still shows, with an empty menu.
            SilverDispatcher.Send(() =>
            {
                var actions = new List<ContextMenuItem>();

                // Build the context menu items for the provided actions.
                foreach (var relatedEntity in data)
                {
                    actions.AddRange(ContextMenuItemsBuilder.BuildActions(relatedEntity.Second, relatedEntity.First.EntityTypeName, relatedEntity.First.EntityID, null));
                }

                // Show the notification. Pass in the built actions for the notification menu.
                this.notificationLayer.ShowNotification(message, actions.ToArray());
            });
        }
    }
}
