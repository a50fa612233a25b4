/*
 * Names the notification buses the UI talks over and defines the plain message payloads sent on
 * them. The public bus names are only strings, which callers pass to the messaging layer
 * themselves. The two internal properties instead look their buses up in the repository by private
 * keys. Apart from the navigation message's constructor and ToString, the message classes carry
 * data only.
 */
using System;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Notifications;
using DecisionsFramework.ServiceLayer.Services.Portal;
using DecisionsFramework.Utilities.Messaging;

namespace NorbeTix.UI.LocalServices
{
    public static class KnownNotificationBuses
    {
        /// <summary>
        /// These private keys are used only by the two properties below, so other code reaches
        /// these two buses through the properties and not by name.
        /// </summary>
        private const string PropertyStateChanged = "transmutation";
        private const string PropertyValueChanged = "homing pigeon";

        /// <summary>
        /// They are static readonly rather than const, so a referencing assembly reads each value
        /// at run time instead of copying it in when it is compiled.
        /// </summary>
        public static readonly string ActionsNotificationBus = "ActionsNotificationBus";
        public static readonly string NavigationNotificationBus = "NavigationNotificationBus";
        public static readonly string FolderNotificationBus = "FolderNotificationBus";
        public static readonly string WelnotecNotificationBus = "WelnotecNotificationBus";
        public static readonly string InlineCommitNotificationBus = "InlineCommitNotificationBus";
        public static readonly string ReportContextNotificationBus = "ReportContextNotificationBus";
        public static readonly string RefreshReportNotificationBus = "RefreshReportNotificationBus";
        public static readonly string FavoritesNotificationBus = "FavoritesNotificationBus";

        internal static INotificationBus PropertyStateChangedBus
        {
            get
            {
                // The bus is looked up again on every access; nothing here caches it.
                return NotificationBusRepository.GetBus(PropertyStateChanged);
            }
        }

        internal static INotificationBus PropertyValueChangedBus
        {
            get
            {
                return NotificationBusRepository.GetBus(PropertyValueChanged);
            }
        }
    }

    public class NavigationCompletedMessage
    {
        public NavigationCompletedMessage()
        {
            // The message is stamped with the local clock when it is built, and the private setter
            // keeps that value fixed afterwards.
            Timestamp = DateTime.Now;
        }

        public string FolderId { get; set; }

        public string PageName { get; set; }

        public bool ShowBrowser { get; set; }

        public bool ShowAlternateViews { get; set; }

        public bool ShowInWindow { get; set; }

        public DateTime Timestamp { get; private set; }

        public DataPair[] PageParameters { get; set; }

        /// <summary>
        /// Only FolderId and PageName are printed, so two messages for the same page that differ in
        /// parameters or flags print the same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("FolderId: {0}, PageName: {1}", FolderId, PageName);
        }
    }

    public class EntityChangedMessage
    {
        public string FolderId { get; set; }
        public string EntityId { get; set; }
        public string EntityClassName { get; set; }
    }

    public class ApplicationStateChangedMessage
    {
        public bool IsServerAvailable { get; set; }
    }

    public class InlineCommitLoadedMessage
    {
        public bool IsCommitLoaded { get; set; }
    }

    public class CurrentContextChanged
    {
        //Used to determine when a context "change" message should be sent. This 
        //class object is passed to on change event (we don't what overloading context
        //so just going wide open).
    }

    public class PortalSettingsChanged
    {
        public PortalSettings PortalSettings { get; set; }
    }
    public class DesignerSettingsChanged
    {
        public DecisionsFramework.Design.DesignerSettings DesignerSettings { get; set; }
    }
}
