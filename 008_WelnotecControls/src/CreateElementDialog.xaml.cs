/*
 * Window for creating one element. The constructor checks its arguments and starts the embedded
 * CreateElementControl. OK submits that control, then runs the caller's callbackCreate with the
 * context id on a background thread and closes only if the callback returns true. Closing by any
 * path disposes the control, which unregisters the server context.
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
    
    public partial class CreateElementDialog : SilverChildWindow, IPersistPopupSize
    {
        /// <summary>
        /// Receives the editing context id. Returning false keeps the window open for another
        /// attempt.
        /// </summary>
        private Func<String,bool> callbackCreate;

        public CreateElementDialog( string folderId, ElementType elementType, Func<String,bool> callbackCreate, String preselectedTemplateId = null, String behaviorType = null,
                                    String subElementType = null, String baseName=null )
        {
            // Both checks run before InitializeComponent, so bad arguments fail before any server
            // registration starts.
            if( string.IsNullOrWhiteSpace(folderId) )
                throw new ArgumentNullException("folderId");
            if( callbackCreate == null )
                throw new ArgumentNullException("callbackCreate");
            this.callbackCreate = callbackCreate;

            InitializeComponent();

            this.DefaultWindowSize = new Size(480, 600);

            this.createCnt.Initialize(folderId, elementType, preselectedTemplateId, behaviorType, subElementType, baseName);
        }

        /// <summary>
        /// Identifier this window reports through IPersistPopupSize; it differs from
        /// CreateOrPickElementDialog's id.
        /// </summary>
        public String WindowId { get { return "CreateElementDialog"; } }

        private void OnOkButtonClick( object sender, RoutedEventArgs e )
        {
            if( this.createCnt.Submit() )
            {
                // Both buttons are disabled while the callback runs, so OK cannot start it twice
                // and Cancel cannot close the window mid-call.
                SetIsBusy( true );
                SilverDispatcher.StartThread(
                    () => {
                        // The callback runs off the UI thread and every UI change after it goes
                        // back through Send. The buttons are re-enabled on both outcomes.
                        if(this.callbackCreate(this.createCnt.EditingContext))
                            SilverDispatcher.Send(
                                () => {
                                    SetIsBusy( false );
                                    this.Close();
                                }
                            );
                        else
                            SilverDispatcher.Send( () => SetIsBusy( false ) );
                    }
                );
            }
        }

        private void OnCancelButtonClick( object sender, RoutedEventArgs e )
        {
            this.Close();
        }

        /// <summary>
        /// Closing releases the creation context the create side registered on the server.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            this.createCnt.Dispose();
            base.OnClosed(e);
        }

        private void SetIsBusy(bool isBusy)
        {
            // Both buttons share one enabled state, the inverse of busy.
            this.OkButton.IsEnabled = this.CancelButton.IsEnabled = !isBusy;
        }
    }
}
