/*
 * Stops a server instance from a UI action and reports the result. Execute checks its arguments,
 * keeps the action's ServerInstance in a field, opens a progress window and passes StopInstance to
 * the worker. StopInstance runs off the UI thread, asks the service to stop the instance, then
 * polls every five seconds while the instance still reports Running. The isStopped flag it sets
 * decides which dialog the Completed handler shows after it closes the window on the UI
 * dispatcher.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Presenters;
using DecisionsFramework.ServiceLayer.Services.Presenters;
using System.Windows;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Workers;
using static NorbeTix.UI.SilverServices;
using SilverServices = NorbeTix.UI.SilverServices;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using System.Threading;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Controls;

namespace Welnotec.Host.Actions.Handlers
{
    public class StopInstanceActionHandler : BaseActionHandler
    {

        readonly DecisionsFramework.Log log = new DecisionsFramework.Log("StopInstanceActionHandler");
        /// <summary>
        /// Execute assigns this, and the worker thread and the completion callback read it later.
        /// It holds the server and instance that the service calls and the messages refer to.
        /// </summary>
        ServerInstance serverInstances;
        bool isStopped;
        BackgroundWorker worker;

        public StopInstanceActionHandler()
            : base()
        {
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");

            if (string.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");

            if (!(action is StopInstanceAction))
                throw new ArgumentException("action must be StopInstanceAction");
            // This cast always succeeds because of the type check just above it.
            serverInstances = (action as StopInstanceAction).ServerInstance;

            if (serverInstances == null)
                throw new Exception("ServerInstance is not defined in action");

            worker = new BackgroundWorker();
            // Send moves the closing of the window and the choice of dialog onto the UI
            // dispatcher.
            worker.Completed += (s, e) => SilverDispatcher.Send(() =>
            {
                worker.Close();
                if (isStopped)
                    MessageDialog.Show("Instance stopped", string.Format("The instance '{0}' stopped successfully", serverInstances.Instance.EntityName));
                else
                {
                    // The failure message handles a missing Instance with an empty name, but it
                    // reads Server directly.
                    MessageDialog.Error("Instance failed to be stopped", "The instance '{0}' failed to be stopped on '{1}'. Please, see logs for details.", serverInstances.Instance != null ? serverInstances.Instance.EntityName : string.Empty, serverInstances.Server.ServerName);
                }
            });

            worker.SetWindowTitle("Stopping the instance...");
            worker.Show();
            worker.Start(StopInstance);
        }

        private void StopInstance(IBackgroundWorker worker)
        {

            if (SilverDispatcher.IsOnUIThread)
            {
                // This moves the blocking work below onto its own thread so that the UI thread is
                // not held during the polling.
                SilverDispatcher.StartThread(StopInstance, worker);
            }
            else
            {
                try
                {

                    if (serverInstances.Instance == null)
                        throw new Exception("Instance is not specified");

                    log.LogDebug(this, "Stopping instance '{0}' on '{1}'({2})...", serverInstances.Instance.EntityName, serverInstances.Server.ServerName, serverInstances.Server.DefaultAddress);
                    worker.ShowMessage("Stopping instance '{0}' on server: {1} ({2})", serverInstances.Instance.EntityName, serverInstances.Server.ServerName, serverInstances.Server.DefaultAddress);
                    ServerInstanceService.StopServerInstance(SilverServices.Context, serverInstances);
                    worker.ShowMessage("Stopping instance may take a few minutes. Please wait...", serverInstances.Instance.EntityName);

                    // Seeding the loop with Running forces at least one five-second wait. For
                    // example, if the polls return Running, Running, Stopped, the loop exits after
                    // about 15 seconds and sets isStopped. If a poll returns Starting, the loop
                    // also exits, but the flag stays false.
                    InstanceStatus status = InstanceStatus.Running;
                    while (status == InstanceStatus.Running)
                    {
                        // The loop has no iteration cap. It ends only when the status stops being
                        // Running or the status query throws.
                        Thread.Sleep(5000);
                        status = ServerInstanceService.GetServerInstanceStatus(SilverServices.Context, serverInstances.ServerInstanceId);
                        log.LogDebug(this, "Instance {0} status: {1}", serverInstances.Instance.EntityName, status);
                    }

                    if (status == InstanceStatus.Stopped)
                    {
                        isStopped = true;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and shown in a popup, and isStopped is left unset.
                    log.LogError(this, ex);
                    SilverErrorPopup.ShowException("Stopping instance failed", "Exception while stopping instance", ex);
                }
            }
        }
    }
}
