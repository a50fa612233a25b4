using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DecisionsFramework.Utilities.Messaging;

namespace NorbeTix.UI
{
    /// <summary>
    /// Helper methods and attached properties for NotificationBussin UI
    /// </summary>
    public class NotificationBusHelper : DependencyObject
    {
        #region Attached Properites


        // Using a DependencyProperty as the backing store for Subscriptions.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SubscriptionsProperty =
            DependencyProperty.RegisterAttached("Subscriptions", typeof(Dictionary<string, List<string>>), typeof(NotificationBusHelper), null);

        public static Dictionary<string, List<string>> GetSubscriptions(DependencyObject d)
        {
            return (Dictionary<string, List<string>>)d.GetValue(SubscriptionsProperty);
        }

        public static void SetSubscriptions(DependencyObject d, Dictionary<string, List<string>> value)
        {
            d.SetValue(SubscriptionsProperty, value);
        }

        #endregion
    }

    /// <summary>
    /// Tracks bus listeners per element so that all of them can be removed together later.
    /// </summary>
    public static class NotificationBusUtils
    {
        public static string AddListener<T>(this FrameworkElement element, string bus, System.Action<T> callback)
        {
            return AddListener<T>(element, bus, callback, MessageThreadOption.SyncronizationContext);
        }

        public static string AddListener<T>(this FrameworkElement element, string bus, System.Action<T> callback, MessageThreadOption threadOption)
        {
            // A null element gives a null id and adds no subscription.
            if (element == null)
                return null;

            // Get existing subscriptions dictionary
            Dictionary<string, List<string>> subscriptions = NotificationBusHelper.GetSubscriptions(element);

            // Make sure dic and list are instantiated
            if (subscriptions == null)
            {
                // The dictionary is stored on the element, and the same instance is mutated by
                // later calls.
                subscriptions = new Dictionary<string, List<string>>();
                NotificationBusHelper.SetSubscriptions(element, subscriptions);
            }

            // Add listener to the bus
            string listenerId = NotificationBusRepository.GetBus(bus).AddListener(callback, threadOption);

            // Save the bus name and listener function id
            if (!subscriptions.ContainsKey(bus))
                subscriptions.Add(bus, new List<string>());

            // Ids are kept per bus, because removal has to go back to the bus that issued them.
            subscriptions[bus].Add(listenerId);

            // Return the listener id for reference
            return listenerId;
        }

        /// <summary>
        /// Removes every listener this element added and leaves it with no subscription dictionary.
        /// Calling it again does nothing.
        /// </summary>
        public static void RemoveListeners(this FrameworkElement element)
        {
            if (element == null)
                return;

            // Get existing subscriptions dic
            Dictionary<string, List<string>> subscriptions = NotificationBusHelper.GetSubscriptions(element);

            // Make sure we have a dic of subscriptions
            if (subscriptions == null)
                return;

            // Clear during enumeration
            NotificationBusHelper.SetSubscriptions(element, null);

            // Remove each subscription
            foreach (var kvp in subscriptions)
            {
                string bus = kvp.Key;
                // The ids are copied, so the removal loop does not depend on the list it came
                // from.
                string[] ids = kvp.Value.ToArray();

                RemoveNotifications(bus, ids);
            }

            // Remove the keys as well
            subscriptions.Clear();
        }

        private static void RemoveNotifications(string bus, string[] ids)
        {
            foreach (string id in ids)
                NotificationBusRepository.GetBus(bus).RemoveListener(id);
        }
    }

}
