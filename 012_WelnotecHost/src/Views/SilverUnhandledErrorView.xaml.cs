/*
 * Shows an unhandled exception in a new top layer and lets the user copy the error text or send it
 * to the server admin. Handle creates a FrontendTopLayer, puts a view for the exception inside it,
 * marks the exception handled and shows the layer. The view's constructor fills the popup content
 * and wires the copy and send actions. The templated close button closes the hosting layer.
 * FormatError builds the one text that both actions use.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DecisionsFramework.ServiceLayer.Services.Notifications;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using NotificationMessage = DecisionsFramework.ServiceLayer.Services.Notifications.NotificationMessage;

namespace Welnotec.Host.Views
{
    public class SilverUnhandledErrorView : ContentControl
    {
        #region Fields

        private SilverErrorPopupContent content;
        private Exception exception;
        private ButtonBase closeButton;
        private SilverLayer hostingLayer;

        #endregion

        #region Constructors

        public SilverUnhandledErrorView()
        {
            ThemeManager.SetStyleKey( this, "SilverUnhandledErrorView" );

            // Content and the content field point to the same popup, so the second constructor can
            // fill it after this constructor runs.
            Content = content = new SilverErrorPopupContent();
        }

        public SilverUnhandledErrorView( SilverLayer hostingLayer, Exception exception )
            : this()
        {
            this.hostingLayer = hostingLayer;
            this.exception = exception;

            // With a null exception, the popup gets no details and no actions, so FormatError is
            // never reached without an exception to read.
            if( this.exception != null )
            {
                content.Details = exception.GetExceptionDetails();
                content.CopyActionHandler = CopyHandler;
                content.EmailActionHandler = EmailHandler;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Handles an unhandled exception.
        /// </summary>
        public static void Handle( ApplicationUnhandledExceptionEventArgs e )
        {
            // Create and show a new top layer displaying the exception.
            FrontendTopLayer controller = new FrontendTopLayer();
            // The layer is passed in as the hosting layer so the close button can close the same
            // layer that Handle shows.
            controller.Content = new SilverUnhandledErrorView( controller, e.ExceptionObject );

            // Setting Handled tells the runtime that the exception was dealt with, before the
            // error layer appears.
            e.Handled = true;

            controller.Show();
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // OnApplyTemplate can run again when the template changes, so the old button is
            // unhooked first; otherwise it would keep a handler on a button that is no longer
            // shown.
            if( closeButton != null ) closeButton.Click -= OnCloseButtonClick;

            closeButton = GetTemplateChild( "CloseButton" ) as ButtonBase;

            if( closeButton != null ) closeButton.Click += OnCloseButtonClick;
        }

        #endregion

        #region Events Methods

        /// <summary>
        /// Flows the click on close button to the owning panel.
        /// </summary>
        private void OnCloseButtonClick( object sender, RoutedEventArgs e )
        {
            if( this.hostingLayer != null )
                this.hostingLayer.Close();
        }

        /// <summary>
        /// Copies the error text to the clipboard.
        /// </summary>
        private void CopyHandler()
        {
            string text = FormatError();
            ClipboardUtils.SetText( text );
        }

        /// <summary>
        /// Sends the error text to the server as a system notification using
        /// <see cref="NotificationServiceClient.SendNotificationToServerAdmin"/>
        /// </summary>
        private void EmailHandler()
        {
            string notificationText = FormatError();

            // The text is built on the calling thread, and only the service call runs on a
            // background thread. The sender is the current account's email address.
            SilverDispatcher.StartSafeThread( () =>
            {
                NotificationServiceClient client = new NotificationServiceClient();

                client.SendNotificationToServerAdmin( SilverServices.Context, new NotificationMessage
                {
                    From = LocalServicesHelper.AccountService.Account.EmailAddress,
                    Subject = "Welnotec error",
                    Text = notificationText
                } );
            } );
        }

        #endregion

        private string FormatError()
        {
            StringBuilder sb = new StringBuilder();

            // The report is three lines: a fixed error type, the exception message, and the full
            // exception details.
            sb.AppendFormat( "Error type   : Portal Unhandled Exception" ).AppendLine();
            sb.AppendFormat( "Error info   : {0}", exception.Message ).AppendLine();
            sb.AppendFormat( "Error details: {0}", exception.GetExceptionDetails() ).AppendLine();

            return sb.ToString();
        }
    }
}
