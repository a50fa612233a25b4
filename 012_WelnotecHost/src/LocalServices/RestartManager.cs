/*
 * Moves the client to a new user context and, if an application context has been set, rebuilds the
 * UI. Restart tears down the old session's polling, registration, notifications and caches. It
 * then installs the new context, reinitializes the client events handler and registers the event
 * buses again. Polling resumes only when it had been enabled before. RestartUI runs the
 * application context's Initialize in a background worker window on the UI thread.
 */
using System;
using DecisionsFramework.ServiceLayer.Utilities;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Workers;

namespace Welnotec.Host.LocalServices
{
  internal static class RestartManager
  {
    private static ISilverContext applicationContext;
    internal static ISilverContext SilverContext
    {
      get
      {
        return RestartManager.applicationContext;
      }
      set
      {
        RestartManager.applicationContext = value;
      }
    }
    internal static void Restart(AbstractUserContext context)
    {
      // Captured before StopPolling, so polling is resumed at the end only if it was on when
      // Restart began.
      bool enabled = ClientEventsHandler.IsPoolingEnabled;
      ClientEventsHandler.StopPolling();
      ClientEventsHandler.UnregisterClientSession();
      NotificationsHelper.Instance.Clear();
      CachingService.Instance.ClearCaches();
      SilverServices.Context = context;
      ClientEventsHandler.Initialize();
      // The registrations went with the old session: other sessions' finished actions, and the
      // type and culture changes the start registered, reach their buses again (the notifications
      // register again when the UI is rebuilt).
      ClientEventsHandler.Register(ActionHelper.ACTIONS_EVENT_ID, ActionHelper.ACTIONS_NOTIFICATION_BUS);
      ClientEventsHandler.Register("DataTypeChanged", "UpdateTypeBus");
      ClientEventsHandler.Register("DataTypeRemoved", "UpdateTypeBus");
      ClientEventsHandler.Register("UserCultureChanged", "UpdateCultureBus");
      if (enabled)
      {
        ClientEventsHandler.StartPolling();
      }
      // Without a SilverContext set, only the session services are reset and the UI is left as it
      // is.
      if (RestartManager.applicationContext != null)
      {
        RestartManager.RestartUI();
      }
    }

    private static void RestartUI()
    {
      // Re-enters itself through the dispatcher when called from another thread, so the worker is
      // created and shown on the UI thread.
      if (!SilverDispatcher.IsOnUIThread)
      {
        SilverDispatcher.Send(new Action(RestartManager.RestartUI));
        return;
      }
      Action<IBackgroundWorker> tasks = new Action<IBackgroundWorker>(RestartManager.applicationContext.Initialize);
      BackgroundWorker worker = new BackgroundWorker();
      worker.CanCloseWhenCrashed = false;
      // Once Initialize completes, the worker window is closed through the dispatcher.
      worker.Completed += delegate(object sender, EventArgs e)
      {
        SilverDispatcher.Send(new Action(worker.Close));
      };
      worker.Show();
      worker.Start(tasks);
    }
  }
}
