/*
 * Child window that registers a server context for displaying an existing page of an entity, binds
 * contextEditor to it and, on OK, asks the page service to display the page from that context.
 * Registration runs on a background thread and editor setup on the UI thread; editingContext,
 * shared by OK and Dispose, stays null until the server replies. OK stops on validation issues or
 * a missing context. Server errors on OK are shown in an error popup and leave the dialog open,
 * while success closes it. Dispose unregisters the context on a background thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using System.ServiceModel;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Host.Actions.UI
{    
    public partial class DisplayExistingPageDialog : SilverChildWindow, IDisposable, IPersistPopupSize
    {
        string editingContext;

        public DisplayExistingPageDialog(string entityId)
        { 
            InitializeComponent();
            this.DefaultWindowSize = new Size(480, 600);
            this.Initialize(entityId);
        }
        
        void Initialize(string entityId)
        {
            SilverDispatcher.StartSafeThread
            (   ()=>
                {
                    editingContext = SilverServices.PageService.RegisterDisplayPageContextInfo(SilverServices.Context, entityId);
                    SilverDispatcher.SafeSend(()=>
                    {
                        //create a RemoteContextBuilder after the context is set in server
                        contextEditor.SetContextBuilder(new RemoteContextBuilder(editingContext));
                        // Focus is set in the same UI-thread call, only after the editor has its
                        // builder.
                        this.contextEditor.Focus();
                    });
                }
            );
        }

        public string WindowId
        {
            get { return "DisplayExistingPageDialog"; }
        }
        void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            if (contextEditor.GetCurrentValidationIssues().Length > 0)
                return;

            if (string.IsNullOrWhiteSpace(editingContext))
            {
                MessageDialog.Warn("Context to display a page is not available");
                return;
            }

            SilverDispatcher.StartThread
            (()=>
             {
                 try
                 {
                     SilverServices.PageService.DisplayExisitingPageFromContext(SilverServices.Context, editingContext);
                 }
                 catch (Exception ex)
                 {
                     SilverErrorPopup.ShowErrorPopup(ex);
                     return;
                 }

                 // Close touches the window, so it is marshalled back to the UI thread with Send.
                 SilverDispatcher.Send(this.Close);
             }
            );
        }

        void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void Dispose()
        {
            SilverDispatcher.StartThread
            (()=>                 
                 SilverServices.PageService.UnRegisterDisplayPageContextInfo(SilverServices.Context, this.editingContext)
            );
        }
    }
}
