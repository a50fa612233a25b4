/*
 * Hosts two embedded controls, one for creating an element and one for picking an existing one,
 * both set up for the same folder and element type. Each button reads its control's value, warns
 * and stops when it is blank, and otherwise runs the matching caller-supplied callback through
 * SilverDispatcher. The dialog closes only when that callback returns true.
 */
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Core.Dialogs
{
    public partial class CreateOrPickElementDialog : SilverChildWindow, IPersistPopupSize
    {
        /// <summary>
        /// Receives createCnt's EditingContext value; returning false leaves the dialog open so the
        /// user can try again.
        /// </summary>
        private Func<string, bool> callbackCreate;
        private Func<string, bool> callbackPick;

        /// <summary>
        /// Arguments are checked before InitializeComponent, so a bad call fails before any UI is
        /// built. The template and behavior preselections go only to the create control.
        /// </summary>
        public CreateOrPickElementDialog(string folderId,
                                        ElementType elementType,
                                        Func<string, bool> callbackCreate,
                                        Func<string, bool> callbackPick,
                                        string preselectedTemplateId = null,
                                        string preselectedBehaviorType = null,
                                        string subElementType = null)
        {
            if (String.IsNullOrWhiteSpace(folderId))
                throw new ArgumentNullException("folderId");
            if (callbackCreate == null)
                throw new ArgumentNullException("callbackCreate");
            if (callbackPick == null)
                throw new ArgumentNullException("callbackPick");
            this.callbackCreate = callbackCreate;
            this.callbackPick = callbackPick;

            // Must precede the Initialize calls, because it creates createCnt and pickCnt.
            InitializeComponent();

            this.createCnt.Initialize(folderId, elementType, preselectedTemplateId, preselectedBehaviorType, subElementType);
            this.pickCnt.Initialize(folderId, elementType, subElementType: subElementType);
        }

        /// <summary>
        /// Constant id reported for IPersistPopupSize; every instance returns the same value.
        /// </summary>
        public string WindowId
        {
            get { return "CreateOrPickElementDialog"; }
        }

        private void BtCreate_OnClick(object sender, RoutedEventArgs e)
        {
            string name = this.createCnt.EditingContext;
            if (String.IsNullOrWhiteSpace(name))
            {
                MessageDialog.Warn("Context to create an element is not available");
                return;
            }

            // The callback runs via SilverDispatcher.StartThread instead of inside the click
            // handler, and Close is posted back through SilverDispatcher.Send only on true.
            SilverDispatcher.StartThread(() =>
            {
                if (callbackCreate(name))
                    SilverDispatcher.Send(this.Close);
            });
        }

        private void BtPick_OnClick(object sender, RoutedEventArgs e)
        {
            // Set by a tree selection or a row picked in the search results.
            string registrationId = this.pickCnt.RegistrationId;
            if (String.IsNullOrWhiteSpace(registrationId))
            {
                MessageDialog.Warn("You must select an existing element.");
                return;
            }

            SilverDispatcher.StartThread(() =>
            {
                if (callbackPick(registrationId))
                    SilverDispatcher.Send(this.Close);
            });
        }
    }
}
