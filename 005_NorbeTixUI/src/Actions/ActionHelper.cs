/*
 * Runs an action on the client: it resolves the action from its header on a worker thread, loads
 * the handler class the action names, optionally takes a server lease first, and executes the
 * handler. The ActionHeader overloads fetch the BaseActionType and then marshal back to the
 * BaseActionType overloads, which validate, instantiate and wire up the handler. Lease-checked
 * actions start a timer that breaks the lease after the configured limit. When a handler
 * completes, its message is published on a local notification bus and broadcast through the client
 * events service, and a hosting window is told of closes and resizes.
 */
using NorbeTix.UI.Core;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Utilities;
using System;
using System.ComponentModel;
using DecisionsFramework.Utilities.Security;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Actions.Interfaces;
using DecisionsFramework.SL;
using System.Windows.Controls;

namespace NorbeTix.UI.Actions
{
    public static partial class ActionHelper
    {
        /// <summary>
        /// Name of the bus OnHandlerExecutionCompleted sends each finished handler's message on;
        /// ACTIONS_EVENT_ID is the event id used for the matching server broadcast.
        /// </summary>
        public const string ACTIONS_NOTIFICATION_BUS = "ActionsNotificationBus";
        public const string ACTIONS_EVENT_ID = "ActionsEventId";

        /// <summary>
        /// The action lookup must not run on the UI thread: if called there, this reruns itself on
        /// a safe worker thread and returns at once, and the rest of the work happens on that
        /// thread.
        /// </summary>
        public static void ExecuteCommand(ActionHeader action, AbstractUserContext user, string entityClassName, string entityID, string folderID)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(() => ExecuteCommand(action, user, entityClassName, entityID, folderID));
                return;
            }

            // The server lookup is by ActionUniqueName; a null result ends the call without any
            // message.
            BaseActionType ba = SilverServices.FolderService.GetActionByUniqueName(user, action.ActionUniqueName);

            // Navigate headers carry their own NavigationType, which is copied onto the fetched
            // NavigateToFolderAction before it runs.
            if (action is NavigateActionHeader)
                ((NavigateToFolderAction)ba).NavigationType = ((NavigateActionHeader)action).NavigationType;

            // ba is a BaseActionType, so this resolves to the other ExecuteCommand overload, sent
            // to the UI thread, rather than recursing into this one.
            if (ba != null)
                SilverDispatcher.Send(() => ExecuteCommand(ba, user, entityClassName, entityID, folderID));
        }

        /// <summary>
        /// Same worker-thread lookup as the single-entity ExecuteCommand, ending in the
        /// BaseActionType overload of ExecuteMultipleCommand on the UI thread.
        /// </summary>
        public static void ExecuteMultipleCommand(ActionHeader action, AbstractUserContext user, EntityActionInfo[] entities, string folderID)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(() => ExecuteMultipleCommand(action, user, entities, folderID));
                return;
            }

            BaseActionType ba = SilverServices.FolderService.GetActionByUniqueName(user, action.ActionUniqueName);

            if (ba != null)
                SilverDispatcher.Send(() => ExecuteMultipleCommand(ba, user, entities, folderID));
        }

        /// <summary>
        /// Validates the action, finds its handler type and runs it for one entity. Three checks
        /// each show an error popup and return: a missing action or handler descriptor, a handler
        /// class name TypeUtilities cannot resolve, and a type that does not implement
        /// IActionHandler.
        /// </summary>
        public static void ExecuteCommand(BaseActionType action, AbstractUserContext user, string entityClassName, string entityID, string folderID)
        {
            // Captured by the lease lambdas below; an empty string from TryLease means the lease
            // was granted.
            string leasedBy = "";
            TimeSpan leaseTime;

            if (action == null || action.SilverLightActionHandler == null)
            {
                SilverErrorPopup p = new SilverErrorPopup();
                p.HasCloseButton = true;
                p.Title = "Error";
                p.Description = "Action is null or SilverLightActionHandler is not defined";
                p.Show();
                return;
            }

            Type actionType = TypeUtilities.FindTypeByFullName(action.SilverLightActionHandler.ClassName);
            if (actionType == null)
            {
                SilverErrorPopup p = new SilverErrorPopup();
                p.HasCloseButton = true;
                p.Title = "Error";
                p.Description = String.Format("Type '{1}' for action '{0}' not found!", action.Name, action.SilverLightActionHandler.ClassName);
                p.Show();
                return;
            }

            if (!typeof(IActionHandler).IsAssignableFrom(actionType))
            {
                SilverErrorPopup p = new SilverErrorPopup();
                p.HasCloseButton = true;
                p.Title = "Error";
                p.Description = String.Format("SL action class '{0}' is not IActionHandler", actionType);
                p.Show();
                return;
            }
            // With a lease check, TryLease and the settings read run on a worker thread and the
            // handler is created only after marshalling back with SafeSend; without one, the
            // handler is created and executed directly on the calling thread.
            if (action.RequiresLeaseCheck)
            {
                SilverDispatcher.StartSafeThread(delegate()
                {
                    leasedBy = SilverServices.CommonActionService.TryLease(user, action.ActionUniqueName);

                    if (String.IsNullOrEmpty(leasedBy))
                    {
                        // The lease time limit from the assignment settings becomes the timer
                        // interval below, so the lease is broken that long after the handler
                        // starts.
                        leaseTime = SilverServices.AssignmentService.GetAssignmentSettings(SilverServices.Context).LeaseTimeLimit;
                        SilverDispatcher.SafeSend(() =>
                        {
                            IActionHandler actionHandler = (IActionHandler)Activator.CreateInstance(actionType);
                            actionHandler.NotificationMessage = ActionMessageUtils.BuildActionMessage(action, user, entityClassName, entityID, folderID);

                            actionHandler.LayoutResized += new ActionLayoutResizeEvent(OnHandlerLayoutResized);
                            actionHandler.ExecutionCompleted += OnHandlerExecutionCompleted;
                            // InvokeEntityId and InvokeEntityType on the action replace the
                            // clicked entity only when both are non-empty; the notification
                            // message is still built from the clicked entity.
                            if (string.IsNullOrEmpty(action.InvokeEntityId) || string.IsNullOrEmpty(action.InvokeEntityType))
                            {
                                actionHandler.Execute(user, action, entityID, entityClassName, folderID);
                            }
                            else
                            {
                                actionHandler.Execute(user, action, action.InvokeEntityId, action.InvokeEntityType, folderID);
                            }

                            // Start lease break timer
                            LeaseActionTimer breakTimer = new LeaseActionTimer();
                            // leaseTime was assigned on the worker thread before SafeSend queued
                            // this lambda, so it holds the fetched limit here.
                            breakTimer.Interval = leaseTime;
                            breakTimer.ActionUniqueName = action.ActionUniqueName;
                            breakTimer.Tick += OnBreakLeaseTimerTick;
                            breakTimer.Start();
                        });
                    }
                    else
                    {
                        // Already leased, show error
                        SilverDispatcher.SafeSend(() =>
                        {
                            // A non-empty TryLease result names the current holder, and no handler
                            // is created.
                            MessageDialog.Show(string.Format("This action is leased by {0}", leasedBy));
                        });
                    }
                });
            }
            else
            {
                IActionHandler actionHandler = (IActionHandler)Activator.CreateInstance(actionType);
                actionHandler.NotificationMessage = ActionMessageUtils.BuildActionMessage(action, user, entityClassName, entityID, folderID);

                actionHandler.LayoutResized += new ActionLayoutResizeEvent(OnHandlerLayoutResized);
                actionHandler.ExecutionCompleted += OnHandlerExecutionCompleted;

                if (string.IsNullOrEmpty(action.InvokeEntityId) || string.IsNullOrEmpty(action.InvokeEntityType))
                {
                    actionHandler.Execute(user, action, entityID, entityClassName, folderID);
                }
                else
                {
                    actionHandler.Execute(user, action, action.InvokeEntityId, action.InvokeEntityType, folderID);
                }
            }
        }

        /// <summary>
        /// One-shot: the timer is stopped and unsubscribed before BreakLease is called, so it does
        /// not fire again; the server call is moved to a worker thread and uses
        /// SilverServices.Context rather than the user that took the lease.
        /// </summary>
        static void OnBreakLeaseTimerTick(Object sender, EventArgs e)
        {
            LeaseActionTimer breakTimer = (LeaseActionTimer)sender;
            breakTimer.Stop();
            breakTimer.Tick -= OnBreakLeaseTimerTick;
            SilverDispatcher.StartSafeThread(() => SilverServices.CommonActionService.BreakLease(SilverServices.Context, breakTimer.ActionUniqueName));
        }

        /// <summary>
        /// Multiple-entity counterpart of ExecuteCommand: a null or empty entity array returns
        /// before any check or popup, and the handler type must implement IMultipleActionHandler.
        /// </summary>
        public static void ExecuteMultipleCommand(BaseActionType action, AbstractUserContext user, EntityActionInfo[] entities, string folderID)
        {
            string leasedBy = "";
            TimeSpan leaseTime;

            if (entities == null || entities.Length == 0)
                return;

            if (action == null || action.SilverLightActionHandler == null)
            {
                SilverErrorPopup p = new SilverErrorPopup();
                p.HasCloseButton = true;
                p.Title = "Error";
                p.Description = "Action is null or SilverLightActionHandler is not defined";
                p.Show();
                return;
            }

            Type actionType = TypeUtilities.FindTypeByFullName(action.SilverLightActionHandler.ClassName);
            if (actionType == null)
            {
                SilverErrorPopup p = new SilverErrorPopup();
                p.HasCloseButton = true;
                p.Title = "Error";
                p.Description = String.Format("Type '{1}' for action '{0}' not found!", action.Name, action.SilverLightActionHandler.ClassName);
                p.Show();
                return;
            }

            if (!typeof(IMultipleActionHandler).IsAssignableFrom(actionType))
            {
                SilverErrorPopup p = new SilverErrorPopup();
                p.HasCloseButton = true;
                p.Title = "Error";
                p.Description = String.Format("SL action class '{0}' is not IActionHandler", actionType);
                p.Show();
                return;
            }
            if (action.RequiresLeaseCheck)
            {
                SilverDispatcher.StartSafeThread(delegate()
                {
                    leasedBy = SilverServices.CommonActionService.TryLease(user, action.ActionUniqueName);

                    if (String.IsNullOrEmpty(leasedBy))
                    {
                        leaseTime = SilverServices.AssignmentService.GetAssignmentSettings(SilverServices.Context).LeaseTimeLimit;
                        SilverDispatcher.SafeSend(() =>
                        {
                            IMultipleActionHandler actionHandler = (IMultipleActionHandler)Activator.CreateInstance(actionType);
                            // The message carries the entities array as given, so completion
                            // listeners see every entity the handler ran on.
                            actionHandler.NotificationMessage = ActionMessageUtils.BuildActionMessage(action, user, entities, folderID);

                            actionHandler.LayoutResized += new ActionLayoutResizeEvent(OnHandlerLayoutResized);
                            actionHandler.ExecutionCompleted += OnHandlerExecutionCompleted;
                            actionHandler.Execute(user, action, entities, folderID);

                            // Start lease break timer
                            LeaseActionTimer breakTimer = new LeaseActionTimer();
                            breakTimer.Interval = leaseTime;
                            breakTimer.ActionUniqueName = action.ActionUniqueName;
                            breakTimer.Tick += OnBreakLeaseTimerTick;
                            breakTimer.Start();
                        });
                    }
                    else
                    {
                        // Already leased, show error
                        SilverDispatcher.SafeSend(() =>
                        {
                            MessageDialog.Show(string.Format("This action is leased by {0}", leasedBy));
                        });
                    }
                });
            }
            else
            {
                // Unlike the single-entity path, the non-lease handler here is created and
                // executed inside SilverDispatcher.SafeInvoke rather than inline.
                SilverDispatcher.SafeInvoke(() =>
                {
                    IMultipleActionHandler actionHandler = (IMultipleActionHandler)Activator.CreateInstance(actionType);
                    actionHandler.NotificationMessage = ActionMessageUtils.BuildActionMessage(action, user, entities, folderID);

                    actionHandler.LayoutResized += new ActionLayoutResizeEvent(OnHandlerLayoutResized);
                    actionHandler.ExecutionCompleted += OnHandlerExecutionCompleted;
                    actionHandler.Execute(user, action, entities, folderID);
                });
            }
        }

        /// <summary>
        /// Wired to every handler created above. The local bus send happens first on the current
        /// thread; the server broadcast to the client-event session is pushed to a worker thread
        /// when on the UI thread and called directly otherwise.
        /// </summary>
        private static void OnHandlerExecutionCompleted(IActionHandler handler)
        {
            NotificationBusRepository.GetBus(ACTIONS_NOTIFICATION_BUS).Send(handler.NotificationMessage);

            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(() =>
                    {
                        SilverServices.ClientEventsService.BroadcastEvent(SilverServices.Context,
                            ClientEventsHandler.ClientEventSessionId, ACTIONS_EVENT_ID, handler.NotificationMessage);
                    });
            }
            else
            {
                SilverServices.ClientEventsService.BroadcastEvent(SilverServices.Context,
                            ClientEventsHandler.ClientEventSessionId, ACTIONS_EVENT_ID, handler.NotificationMessage);
            }

            // notify host container that dialog completed
            if (WinHostHelper.IsAppHostedFromWinHost)
            {
                WinHostHelper.NotifyBrowserDialogClose();
            }
        }

        /// <summary>
        /// Width and height pass through unchanged; outside the Windows host the event is dropped.
        /// </summary>
        private static void OnHandlerLayoutResized(IActionHandler handler, int width, int height)
        {
            // notify the host container about dialog size changes
            if (WinHostHelper.IsAppHostedFromWinHost)
            {
                WinHostHelper.NotifyBrowserDialogResize(width, height);
            }
        }
    }
}
