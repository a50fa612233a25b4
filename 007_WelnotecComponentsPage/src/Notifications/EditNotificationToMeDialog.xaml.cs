/*
 * Lets a user create or edit a personal notification on a folder through a dialog whose editor is
 * built by reflection over a NotifyToMeData instance. When the editor finishes with OK, a
 * background thread either loads the existing notification by NotificationID, updates it and saves
 * it with AddNotification, or fills a new one with the folder id and saves it with
 * SaveNotificationToMe. A FolderChangedMessage for InFolderID is then sent on the folder
 * notification bus from the UI thread. NotifyToMeData's attributes decide which fields the editor
 * shows and how, and its validation requires at least one notification mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Screens;
using DecisionsFramework.Utilities.validation;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Notifications;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities.Messaging;

namespace Welnotec.Components.Page.Notifications
{
    public class EditNotificationToMeDialog : SilverChildWindow, IPersistPopupSize
    {
        private NotifyToMeData data;
        /// <summary>
        /// The editor is driven by a ReflectionContextProvider over data, and the OK or cancel
        /// result arrives in contextProvider_AfterEditComplete, which reads values from this same
        /// data instance.
        /// </summary>
        public EditNotificationToMeDialog(NotifyToMeData data)
        {
            this.data = data;
            var context = new ReflectionContextProvider(data);

            context.AfterEditComplete += new ContextProviderEditCompleteEventHandler(contextProvider_AfterEditComplete);
            this.Content = new ContextEditor()
            {
                ShowOkCancelButtons = true,
                Context = context
            };

            this.CanResize = true;
        }
        void contextProvider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Any result other than OK changes nothing and sends no folder message.
            if (args.Result == EditCompleteType.OK)
            {
                // please do NEVER execute blocking web service calls in the application's UI thread.
                // Always use SilverDispatcher.StartThread(..) for that.
                SilverDispatcher.StartThread(() =>
                {
                    // This new instance is used only in the create branch; the update branch
                    // replaces it with the fetched notification.
                    Notification notification = new Notification();
                    // A non-empty NotificationID means edit: fetch the notification, copy the
                    // modes, type name and enabled flag onto it, and save it. If the fetch returns
                    // null nothing is saved, yet the folder message below is still sent.
                    if (!string.IsNullOrEmpty(data.NotificationID))
                    {
                        notification = 
                            SilverServices.NotificationService.GetNotification(SilverServices.Context, data.NotificationID);
                        

                        if (notification != null)
                        {
                            notification.NotificationModes = data.NotificationModes;
                            notification.NotificationTypeName = data.NotificationTypeName;
                            notification.Enabled = data.Enabled;
                            SilverServices.NotificationService.AddNotification(SilverServices.Context, notification);
                        }
                    }
                    else
                    {
                        notification.NotificationModes = data.NotificationModes;
                        notification.NotificationTypeName = data.NotificationTypeName;
                        notification.Enabled = data.Enabled;
                        // Only new notifications take the folder id; existing ones keep their own
                        // EntityFolderID.
                        notification.EntityFolderID = data.InFolderID;
                        SilverServices.NotificationService.SaveNotificationToMe(SilverServices.Context, notification);
                    }
                    
                    // Runs on the UI thread after the save, so bus listeners learn that InFolderID
                    // changed only once the service call has returned.
                    SilverDispatcher.Send(() =>
                    {
                        var bus = NotificationBusRepository.GetBus(KnownNotificationBuses.FolderNotificationBus);
                        bus.Send(new FolderChangedMessage() {
                            FolderId = data.InFolderID
                        });
                    });
                });
            }
        }

        #region IPersistPopupSize Members

        public string WindowId
        {
            // A fixed id shared by every instance of this dialog.
            get { return "EditNotificationToMeDialog"; }
        }

        #endregion
    }
    /// <summary>
    /// Edited model for the dialog. NotificationTypeName is picked from AvailableTypes,
    /// NotificationModes from the three names NotifyMode returns, and the hidden NotificationID
    /// decides between update and create.
    /// </summary>
    [DecisionsFramework.ValidationRules]
    public class NotifyToMeData : IValidationSource
    {
        private string notificationTypeName;
        private string[] availableTypes;
        private bool enabled;
        private string[] notificationMode;
        private string notificationId;
        private string folderId;

        public NotifyToMeData()
        {
        }

        public NotifyToMeData(string folderID)
        {
            this.InFolderID = folderID;    
        }

        /// <summary>
        /// The choices come from the AvailableTypes property named in this attribute, and the
        /// empty-string rule flags an empty type name.
        /// </summary>
        [DecisionsFramework.Design.Properties.SelectStringEditorAttribute("AvailableTypes", DecisionsFramework.Design.Properties.SelectStringEditorType.ListBoxFullSize, true)]
        [DecisionsFramework.Utilities.validation.Rules.EmptyStringRule]
        [DecisionsFramework.Design.Properties.PropertyClassification(new string[]{ "Notification Information" }, "Notification Type", 0)]
        public string NotificationTypeName
        {
            get { return notificationTypeName; }
            set{notificationTypeName = value;}
        }
        [DecisionsFramework.Design.Properties.PropertyHidden]
        public string[] AvailableTypes
        {
            get { return availableTypes; }
            set { availableTypes = value; }
        }

        [DecisionsFramework.Design.Properties.PropertyClassification(new string[] { "Notification Information" }, "Is Enabled", 1)]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        [DecisionsFramework.Design.Properties.PropertyHidden]
        public string[] NotifyMode
        {
            // Rebuilt on each read as the enum names Email, InApp and InternalMessage; the
            // StringList attribute on NotificationModes names this property as its source.
            get 
            { 
                List<string> modeList = new List<string>() {
                    NotificationMode.Email.ToString(),NotificationMode.InApp.ToString(),NotificationMode.InternalMessage.ToString()
                };
                return modeList.ToArray();
            }
        }

        [DecisionsFramework.Design.Properties.PropertyClassification(new string[] { "Notification Information" }, "Notification Modes", 2)]
        [DecisionsFramework.Design.Properties.Attributes.StringList("NotifyMode")]
        public string[] NotificationModes
        {
            get {return notificationMode; }
            set { notificationMode = value; }
        }

        [DecisionsFramework.Design.Properties.PropertyHidden]
        public string NotificationID
        {
            get { return notificationId; }
            set { notificationId = value; }
        }
        [DecisionsFramework.Design.Properties.PropertyHidden]
        public string InFolderID
        {
            get { return folderId; }
            set { folderId = value; }
        }
        /// <summary>
        /// A null array and an empty array produce the same High issue tied to NotificationModes.
        /// For example, an empty array yields one issue, while a single selected mode yields none.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> l = new List<ValidationIssue>();
            if (NotificationModes == null)
            {
                l.Add(new ValidationIssue(this, "Select any Notification Mode", null, BreakLevel.High, "NotificationModes"));
            }
            else if (NotificationModes.Length == 0)
            {
                l.Add(new ValidationIssue(this, "Select any Notification Mode", null, BreakLevel.High, "NotificationModes"));
            }
            return l.ToArray();
        }
    }
}
