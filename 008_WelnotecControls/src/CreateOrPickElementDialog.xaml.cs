/*
 * Window offering two ways to supply an element: create a new one in CreateElementControl or pick
 * an existing one in PickExistingElementControl. Both sides start with the same folder, element
 * type and sub-type. Create passes the server editing context id to callbackCreate, and Pick
 * passes the selected registration id to callbackPick. Each callback runs on a background thread,
 * and the window closes only when it returns true. Closing disposes the create side whichever path
 * was used.
 */
namespace Welnotec.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
    using DecisionsFramework.SL;
    using NorbeTix.UI;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Dialogs;

    public partial class CreateOrPickElementDialog : SilverChildWindow, IPersistPopupSize
    {
        /// <summary>
        /// Each callback returns true to close the window; false leaves it open.
        /// </summary>
        private Func<String,bool> callbackCreate;
        private Func<String,bool> callbackPick;

        public CreateOrPickElementDialog( string folderId, ElementType elementType,
                                     Func<String,bool> callbackCreate, Func<String,bool> callbackPick,
                                     String preselectedTemplateId = null, String preselectedBehaviorType=null,
                                     string subElementType = null, string defaultName = null )
        {
            if (string.IsNullOrWhiteSpace(folderId))
                throw new ArgumentNullException("folderId");
            if (callbackCreate == null)
                throw new ArgumentNullException("callbackCreate");
            if (callbackPick == null)
                throw new ArgumentNullException("callbackPick");

            this.callbackCreate = callbackCreate;
            this.callbackPick = callbackPick;

            InitializeComponent();
            
            this.DefaultWindowSize = new Size(1000, 600);

            this.createCnt.Initialize(folderId, elementType, preselectedTemplateId, preselectedBehaviorType, subElementType, defaultName);
            // The picker takes an array of types; here it holds only the type being created.
            this.pickCnt.Initialize(folderId, new [] { elementType }, subElementType);
        }


        /// <summary>
        /// Closing releases the creation context the create side registered on the server.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            this.createCnt.Dispose();
            base.OnClosed(e);
        }

        public String WindowId { get { return "CreateOrPickElementDialog"; } }


        private void BtCreate_OnClick(object sender, RoutedEventArgs e)
        {
            // This path reads the editor's current issues without calling Submit, and returns
            // without a message when any exist.
            if (this.createCnt.GetValidationIssues().Length > 0)
                return;

            if (string.IsNullOrWhiteSpace(this.createCnt.EditingContext))
            {
                NorbeTix.UI.Dialogs.MessageDialog.Error("Context to create an element is not available");
            }
            else
            {
                // No busy state is set here, so both buttons stay enabled while the callback runs.
                SilverDispatcher.StartThread(() =>
                {
                    if (this.callbackCreate(this.createCnt.EditingContext))
                        SilverDispatcher.Send(this.Close);
                });
            }
        }

        private void BtPick_OnClick(object sender, RoutedEventArgs e)
        {
            // RegistrationId is null until an item with entity header data is selected, and goes
            // back to null when the selection is emptied.
            if (string.IsNullOrWhiteSpace(this.pickCnt.RegistrationId))
            {
                MessageDialog.Warn("You must select an existing element.");
            }
            else
            {
                
                SilverDispatcher.StartThread(() =>
                {
                    // The pick is added to the recent list before the callback runs, so it is
                    // recorded even if the callback returns false.
                    this.pickCnt.AddPickedEntityToRecent();

                    if (this.callbackPick(this.pickCnt.RegistrationId))
                        SilverDispatcher.Send(this.Close);
                });
            }
        }
    }
}
