/*
 * Shows notification messages in a layer at the top right that leaves the portal below it usable.
 * Each message becomes an item in a panel that the layer owns. The item's image comes from the
 * theme, keyed by the message type. Calls made off the UI thread are sent to the UI thread first.
 */
using System;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;
using DecisionsFramework.ServiceLayer.Services.Notifications;
using System.Windows.Controls.Primitives;
using DecisionsFramework.SL;

namespace Welnotec.Host
{
    public class FrontendNotificationsLayer : SilverLayer
    {
        private NotificationPanel notificationsHolder;
        public FrontendNotificationsLayer()
        {
            this.LayoutStrategy = new TopRightLayoutStrategy();
            this.LayerGroupId = "Notifications";
            this.AutoHideContextMenu = false;
            // Notices don't dim or block the portal below them.
            this.ShowOverlay = false;
            
            notificationsHolder = new NotificationPanel();
            this.Content = this.notificationsHolder;
        }
        public void ShowNotification(NotificationMessage message, ContextMenuItem[] actions)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Send calls this same method again on the UI thread, where the else branch adds
                // the item.
                SilverDispatcher.Send<NotificationMessage, ContextMenuItem[]>(this.ShowNotification, message, actions);
            }
            else
            {
                var resource = this.GetImageUriByNotificationMessageType(message.NotificationMessageType);

                this.notificationsHolder.AddNotification(new NotificationItem() { Title = message.Subject, Description = message.Text, ImageUri =  resource, Actions = actions });
                this.Show();
            }
        }
        private String GetImageUriByNotificationMessageType(NotificationMessageType messageNotificationType)
        {
            String notificationKind = Enum.GetName(typeof(NotificationMessageType), messageNotificationType); 
            // For example, a type member named Info looks up the key "MessageNotificationInfo". An
            // undefined value makes GetName return null, which leaves just "MessageNotification".
            return ThemeManager.Instance.GetThemedImageByKey(String.Format("MessageNotification{0}",  notificationKind));
        }

    }

}
