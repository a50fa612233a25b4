/*
 * Hosts a single action in a Silverlight-style user control: when the framework calls Initialize
 * with a background worker, it reads the entity, type, folder and action names from the host
 * parameters, reports each one through the worker, fetches the named action from the folder
 * service and runs it through ActionHelper on the UI thread. Only the action name is required. The
 * control never runs in designer mode and does not provide adorner layers.
 */
namespace Welnotec.ActionHost
{
    using NorbeTix.UI;
using NorbeTix.UI.Actions;

using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
using DecisionsFramework.SL;

public partial class RunAction : UserControl, NorbeTix.UI.Contexts.ISilverContext, NorbeTix.UI.Adorners.IAdornerLayerProvider
    {
        public RunAction()
        {
            InitializeComponent();
            
        }


        #region ISilverContext

        
        public void Initialize(NorbeTix.UI.Workers.IBackgroundWorker worker)
        {
            worker.ShowMessage("Loading action...");
            
            // Each parameter is read with an empty-string default, and the later ?? guards keep
            // the status messages from receiving null.
            var entityId = SilverUtils.GetHostParameter("entityId","");
            var entityTypeName = SilverUtils.GetHostParameter("entityTypeName","");
            var folderId = SilverUtils.GetHostParameter("folderId", "");
            var actionUniqueName = SilverUtils.GetHostParameter("actionUniqueName", "");

            worker.ShowMessage("EntityID : {0}", entityId??"");
            worker.ShowMessage("FolderID : {0}", folderId??"");
            worker.ShowMessage("EntityTypeName : {0}", entityTypeName??"");
            worker.ShowMessage("ActionUniqueName : {0}", actionUniqueName??"");

            // Only the action name is validated, because without it there is nothing to fetch; the
            // entity, type and folder values may be empty.
            if (String.IsNullOrEmpty(actionUniqueName))
                throw new InvalidOperationException("action unique name was not specified.");

            worker.ShowMessage("Fetching Action By UniqueName : {0}...", actionUniqueName);

            var act = SilverServices.FolderService.GetActionByUniqueName(SilverServices.Context, actionUniqueName);

            worker.ShowMessage("executing action...");

            // ExecuteCommand is called directly on the UI thread; otherwise the call is marshalled
            // there through SilverDispatcher.Send.
            if (SilverDispatcher.IsOnUIThread)
            {
                ActionHelper.ExecuteCommand(act, SilverServices.Context, entityTypeName, entityId, folderId);
            }
            else
            {
                SilverDispatcher.Send(() => ActionHelper.ExecuteCommand(act, SilverServices.Context, entityTypeName, entityId, folderId));
            }

        }

        /// <summary>
        /// Exposes the XAML LayoutRoot as the panel the context framework renders into.
        /// </summary>
        public Panel RootPanel { get { return this.LayoutRoot; } }
        public bool IsDesigner { get { return false; } }
        public NorbeTix.UI.Contexts.DesignerInformation DesignerInformation { get { return null; } }

        


        #endregion

        public T CreateAdornerLayer<T>(string id)
            where T : FrameworkElement, NorbeTix.UI.Adorners.IAdornerLayer, new()
        {
            // Adorner layers are unsupported, so any call to either member throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public NorbeTix.UI.Adorners.IAdornerLayer GetAdornerLayer(string id)
        {
            throw new NotSupportedException();
        }
    }
}
