/*
 * Starts a server instance from a UI action and reports the result in a dialog. Execute checks its
 * arguments, stores the action's ServerInstance in a field, opens a progress window and gives
 * StartInstance to the worker. StartInstance moves itself off the UI thread, asks the service to
 * start the instance, then polls the instance's status. Its only way to report back is the
 * isStarted flag, which the Completed handler reads when it closes the window and picks the
 * success or failure dialog.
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
using System.Threading;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ServerManagement;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Controls;

namespace Welnotec.Host.Actions.Handlers
{
    public class StartInstanceActionHandler : BaseActionHandler
    {

        /// <summary>
        /// Named logger that records each status poll and any exception caught in StartInstance.
        /// </summary>
        readonly DecisionsFramework.Log log = new DecisionsFramework.Log("StartInstanceActionHandler");
        /// <summary>
        /// Execute sets this before the worker starts. The worker thread and the completion
        /// callback both read it, so it must not be replaced while a start is in progress.
        /// </summary>
        ServerInstance serverInstances;
        bool isStarted;
        BackgroundWorker worker;

        public StartInstanceActionHandler()
            : base()
        {
        }

        public override void Execute(AbstractUserContext userContext, BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            if (entityTypeName == null)
                throw new ArgumentNullException("entityTypeName");

            if (string.IsNullOrEmpty(entityID))
                throw new ArgumentNullException("entityID");

            if (!(action is StartInstanceAction))
                throw new ArgumentException("action must be StartInstanceAction");
            // The type check above already passed, so this cast cannot return null. A null
            // ServerInstance property is caught by the next check.
            serverInstances = (action as StartInstanceAction).ServerInstance;

            if (serverInstances == null)
                throw new Exception("ServerInstance is not defined in action");

            worker = new BackgroundWorker();
            // SilverDispatcher.Send runs the completion work on the UI dispatcher, so the window
            // is closed and the dialogs are shown there rather than on the worker's thread.
            worker.Completed += (s, e) => SilverDispatcher.Send(() =>
            {
                worker.Close();
                if (isStarted)
                    MessageDialog.Show("Instance started", string.Format("The instance '{0}' started successfully", serverInstances.Instance.EntityName));
                else
                {
                    // Instance can be null here, because StartInstance throws when it is missing,
                    // so the name falls back to an empty string. Server is used without a null
                    // check.
                    MessageDialog.Error("Instance failed to start", "The instance '{0}' failed to start on '{1}'. Please, see logs for details.", serverInstances.Instance != null ? serverInstances.Instance.EntityName : string.Empty, serverInstances.Server.ServerName);
                }
            });

            worker.SetWindowTitle("Starting instance...");
            worker.Show();
            worker.Start(StartInstance);
        }

        private void StartInstance(IBackgroundWorker worker)
        {
            // When called on the UI thread, the method starts itself again on a new thread with
            // the same worker, so the Sleep polling below does not block the UI.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(StartInstance, worker);
            }
            else
            {
                try
                {
                    if (serverInstances.Instance == null)
                        throw new Exception("Instance is not specified");

                    log.LogDebug(this, "Starting instance '{0}' on '{1}'({2})...", serverInstances.Instance.EntityName, serverInstances.Server.ServerName, serverInstances.Server.DefaultAddress);
                    worker.ShowMessage("Starting instance '{0}' on server: {1} ({2})", serverInstances.Instance.EntityName, serverInstances.Server.ServerName, serverInstances.Server.DefaultAddress);
                    ServerInstanceService.StartServerInstance(SilverServices.Context, serverInstances);
                    worker.ShowMessage("Starting instance may take a few minutes. Please wait...", serverInstances.Instance.EntityName);

                    // Starting with this value forces at least one poll. For example, if the polls
                    // return Starting, Starting, Running, the loop ends after about 15 seconds and
                    // sets isStarted. If the first poll returns Stopped, the loop ends after 5
                    // seconds and the flag stays false.
                    InstanceStatus status = InstanceStatus.Starting;
                    while (status == InstanceStatus.Starting)
                    {
                        Thread.Sleep(5000);
                        status = ServerInstanceService.GetServerInstanceStatus(SilverServices.Context, serverInstances.ServerInstanceId);
                        log.LogDebug(this, "Instance {0} status: {1}", serverInstances.Instance.EntityName, status);
                    }

                    if (status == InstanceStatus.Running)
                    {
                        isStarted = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is logged and shown in a popup, and isStarted is not set.
                    log.LogError(this, ex);
                    SilverErrorPopup.ShowException("Starting instance failed", "Exception while starting instance", ex);
                }
            }
        }
    }
}
