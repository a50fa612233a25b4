namespace Welnotec.Host
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using DecisionsFramework;
    using DecisionsFramework.Configuration.Definitions;
    using DecisionsFramework.Design;
    using DecisionsFramework.Design.Form;
    using DecisionsFramework.Design.Properties.Attributes;
    using DecisionsFramework.ServiceLayer.Actions;
    using DecisionsFramework.ServiceLayer.Flows;
    using DecisionsFramework.ServiceLayer.Flows.Debugging;
    using DecisionsFramework.Utilities;
    using DecisionsFramework.Utilities.Messaging;
    using DecisionsFramework.SL;
    using NorbeTix.UI;
    using NorbeTix.UI.Contexts;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Forms;
    using Welnotec.Core;
    using Welnotec.Editors;
    using DecisionsFramework.Design.Report;
    using DecisionsFramework.ServiceLayer.Services.Entities;
    using DecisionsFramework.ServiceLayer.Services.Context;
    using DecisionsFramework.ServiceLayer.Services.ContextData;
    using DecisionsFramework.ServiceLayer.Services.Folder;
    using DecisionsFramework.ServiceLayer.Services.Notifications;

    #endregion

    /// <summary>
    /// Singleton implementation for the notifications helper class.
    /// </summary>
    internal sealed class NotificationsHelper
    {
        /// <summary>
        /// Helper instance.
        /// </summary>
        public static readonly NotificationsHelper Instance = new NotificationsHelper();

        /// <summary>
        /// Map of notification listener ids to the bus id.
        /// </summary>
        private Dictionary<string, string> notificationListeners;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsHelper"/> class.
        /// </summary>
        private NotificationsHelper()
        {
            // Keys are listener ids and values are bus ids, so removal can find the right bus from
            // the id alone.
            this.notificationListeners = new Dictionary<string, string>();
        }

        /// <summary>
        /// Subscribe a callback to a provided notification bus id.
        /// </summary>
        /// <typeparam name="T">The type of notification message.</typeparam>
        /// <param name="bus">The bus id to subscribe to.</param>
        /// <param name="callback">The callback method to invoke.</param>
        /// <returns></returns>
        public string SubscribeToNotificationBus<T>(string bus, Action<T> callback, MessageThreadOption threadOption)
        {
            // The bus returns the listener id; Add throws if that id is already recorded.
            var result = NotificationBusRepository.GetBus(bus).AddListener<T>(callback, threadOption);
            this.notificationListeners.Add(result, bus);

            return result;
        }

        /// <summary>
        /// Unsubscribe notification listeners based on their listener ids.
        /// </summary>
        /// <param name="listenerIds">The listener ids to unsubscribe.</param>
        public void UnsubscribeFromNotificationBus(string[] listenerIds)
        {
            foreach (var id in listenerIds)
            {
                this.UnsubscribeFromNotificationBus(id);
            }
        }

        /// <summary>
        /// Unsubscribe a notification listener based on its id.
        /// </summary>
        /// <param name="listenerId">The listener id to unsubscribe.</param>
        public void UnsubscribeFromNotificationBus(string listenerId)
        {
            // Unknown ids are ignored, so unsubscribing twice does nothing.
            if (this.notificationListeners.ContainsKey(listenerId))
            {
                var busId = this.notificationListeners[listenerId];
                // The listener is taken off the bus before the map entry is removed, so a failing
                // removal leaves the entry to retry later.
                NotificationBusRepository.GetBus(busId).RemoveListener(listenerId);
                this.notificationListeners.Remove(listenerId);
            }
        }

        /// <summary>
        /// Determines if we have an existing subscription to the notification buses.
        /// </summary>
        /// <param name="listenerId"></param>
        /// <returns></returns>
        public bool SubscriptionExists(string listenerId)
        {
            return this.notificationListeners.ContainsKey(listenerId);
        }

        /// <summary>
        /// Sends the message to all subscribed listeners to a bus id.
        /// </summary>
        /// <param name="bus">The bus id to send the notification message to.</param>
        /// <param name="message">The message to send.</param>
        public void SendNotification(string bus, object message)
        {
            // Goes straight to the bus and does not depend on any subscription recorded here.
            NotificationBusRepository.GetBus(bus).Send(message);
        }

        /// <summary>
        /// Clears all the subscriptions.
        /// </summary>
        public void Clear()
        {
            // Removes every listener from its bus first, then empties the map at once, since the
            // map cannot change while it is enumerated.
            foreach (var subs in this.notificationListeners)
            {
                NotificationBusRepository.GetBus(subs.Value).RemoveListener(subs.Key);
            }

            this.notificationListeners.Clear();
        }
    }
}
