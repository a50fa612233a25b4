using System;
using System.Net;
using System.ServiceModel;
using System.Windows;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.LocalServices;
using Welnotec.Core;
using Welnotec.Host.LocalServices;
using Welnotec.Host.Views;

namespace Welnotec.Host
{
    /// <summary>
    /// The portal's application class, the one the package manifest names. SilverApplication
    /// starts it (settings, session, libraries), WelnotecApplication hands it the portal's local
    /// services, and this class gives it its root: the Page with the Frontend, or a single hosted
    /// element.
    /// </summary>
    public class App : WelnotecApplication
    {
        /// <summary>
        /// The controller of the portal's main window; null in a hosted plug-in.
        /// </summary>
        public IFrontendController FrontendController { get; private set; }

        /// <summary>
        /// The portal's content view, where layers and dialogs are placed; empty before the
        /// Frontend is built.
        /// </summary>
        public override Rect GetApplicationContentRect()
        {
            return this.FrontendController == null ? Rect.Empty : this.FrontendController.GetContentViewRect();
        }

        /// <summary>
        /// The full portal: the Page, which builds the Frontend when SilverApplication initializes it
        /// as the root's context.
        /// </summary>
        protected override void CreateRootVisual(Action<UIElement> createRootVisualCallback)
        {
            // Only the full portal has the main view that navigation opens pages in.
            this.RunInPortal = true;
            Page page = new Page();
            this.FrontendController = new FrontendController(page);
            // A restart (impersonation) initializes the same page again for the new user.
            RestartManager.SilverContext = page;
            createRootVisualCallback(page);
        }

        /// <summary>
        /// A plug-in hosted in another page shows one element, of the kind named by the host's
        /// elementType parameter, with the host parameters as its parameters.
        /// </summary>
        protected override void CreateHostedRootVisual(Action<UIElement> createRootVisualCallback)
        {
            // FlowRun.aspx?flowId=... (the run-flow links) hosts the flow run page.
            if (this.InitParameters.ContainsKey("flowId"))
            {
                createRootVisualCallback(new Welnotec.Designers.Flows.Executioner.FormRunSurfaceBrowser(this.InitParameters));
                return;
            }
            string elementType = SilverUtils.GetHostParameter("elementType", string.Empty);
            createRootVisualCallback(new CustomHostContent(elementType, this.InitParameters));
        }

        private DisconnectedLayer disconnectedLayer;

        /// <summary>
        /// A failed call to the server means the connection is lost: the disconnected view shows
        /// and retries it. Any other error is shown in the unhandled-error view.
        /// </summary>
        protected override void OnApplicationUnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is CommunicationException || e.ExceptionObject is WebException)
            {
                e.Handled = true;
                this.IsSHMAvailable = false;
                if (this.disconnectedLayer == null || !this.disconnectedLayer.IsShown)
                {
                    this.disconnectedLayer = new DisconnectedLayer { Content = new DisconnectedView() };
                    this.disconnectedLayer.Show();
                }
            }
            else
                SilverUnhandledErrorView.Handle(e);
        }

        /// <summary>
        /// The first call that gets through again (the client events poll) closes the
        /// disconnected view.
        /// </summary>
        protected override void OnSHMAvailableChanged()
        {
            if (this.IsSHMAvailable && this.disconnectedLayer != null)
                SilverDispatcher.Send(() =>
                {
                    if (this.disconnectedLayer.IsShown)
                        this.disconnectedLayer.Close();
                });
        }
    }
}
