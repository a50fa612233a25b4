/*
 * Keeps one static client-event session with the server. Initialize creates a new GUID session id,
 * stores it on SilverServices.Context, replaces the timer and registers the session. Register maps
 * a server event id to a local notification bus name and subscribes the session to that id;
 * fetched events are then forwarded by name to NotificationBusRepository. Fetching happens in
 * HandleEvents, which is reached from Register, GetNow and the timer-driven DoWork, and a busy
 * counter lets only one fetch run at a time. Initialize must run first, because the other members
 * use the timer and session id it sets.
 */
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using System.Collections.Generic;
using System;
using System.Threading;
using NorbeTix.UI.LocalServices;
using System.Linq;
using System.Windows;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// This class is used to interact with the Client Event system in SHM.
	/// It is used to kick start the connection to the SHM with 
	/// ClientEventsHandler.Initialize() and disconnect ClientEventsHandler.UnregisterClientSession()
	/// 
	/// Functions to Start and Stop a polling for events are there too.
	/// ClientEventsHandler.StartPolling(), ClientEventsHandler.StopPolling(). 
	/// ClientEventsHandler.GetNow() will immediately retrieve the events blocking until they've been retrieved.
	/// 
	/// Registration to an event is made using the Register function, which maps the event to a local notification bus.
	/// ClientEventsHandler.Register(eventId, localBusName).
	/// </summary>
	public sealed partial class ClientEventsHandler
	{
		private static DecisionsFramework.Log log = new DecisionsFramework.Log(typeof(ClientEventsHandler));
		/// <summary>
		/// One-shot timer: DoWork disarms it on entry and re-arms it only while polling is enabled.
		/// </summary>
		private static System.Threading.Timer timer = null;
		private static bool poolingEnabled = false;
		/// <summary>
		/// Delay between the end of one timed fetch and the next: 3 minutes, passed to the timer as
		/// 180000 ms.
		/// </summary>
		private static System.TimeSpan POOLING_INTERVAL = System.TimeSpan.FromMinutes(3);
		/// <summary>
		/// Maps each server event id to one local bus name.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, string> eventRegister = new System.Collections.Generic.Dictionary<string, string>();
		/// <summary>
		/// Guards connected, poolingEnabled and the accessCount busy flag.
		/// </summary>
		private static object lockObject = new object();
		private static object registerLock = ((System.Collections.ICollection)ClientEventsHandler.eventRegister).SyncRoot;
		private static string clientEventsSessionID;
		private static bool connected;
		/// <summary>
		/// 1 while HandleEvents is fetching, 0 otherwise.
		/// </summary>
		private static int accessCount = 0;
		public static void Initialize()
		{
			// Each call creates a new session id; earlier ids are not reused.
			ClientEventsHandler.clientEventsSessionID = System.Guid.NewGuid().ToString();
			if (SilverServices.Context == null)
			{
				throw new System.Exception("SilverServices.Context is null");
			}
			SilverServices.Context.ClientEventSessionId = ClientEventsHandler.ClientEventSessionId;
			// The earlier timer is disposed so that only the newest timer keeps scheduling DoWork.
			if (ClientEventsHandler.timer != null)
			{
				ClientEventsHandler.timer.Dispose();
				ClientEventsHandler.timer = null;
			}
			// The timer is created with no due time, so nothing polls until StartPolling or
			// RestoreSession arms it.
			ClientEventsHandler.timer = new System.Threading.Timer(new System.Threading.TimerCallback(ClientEventsHandler.DoWork));
			// After re-initialization, polling restarts only through StartPolling.
			ClientEventsHandler.poolingEnabled = false;
			ClientEventsHandler.RegisterClientSession();
		}
		public static void RegisterClientSession()
		{
			try
			{
				// connected is set only after the server accepts the session. On
				// InvalidOperationException, connected keeps its old value and the failure is only
				// logged; other exception types reach the caller.
				SilverServices.ClientEventsService.RegisterSession(SilverServices.Context, ClientEventsHandler.ClientEventSessionId);
				ClientEventsHandler.connected = true;
			}
			catch (System.InvalidOperationException ex)
			{
				ClientEventsHandler.log.LogException((object) null, ex);
			}
		}
		public static void UnregisterClientSession()
		{
			// When called on the UI thread, this starts a worker thread for the server call and
			// returns at once.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(new System.Action(ClientEventsHandler.UnregisterClientSession));
				return;
			}
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(ClientEventsHandler.lockObject, ref lockTaken);
				// Without a registered session there is nothing to unregister.
				if (!ClientEventsHandler.connected)
				{
					return;
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(ClientEventsHandler.lockObject);
				}
			}
			SilverServices.ClientEventsService.UnRegisterSession(SilverServices.Context, ClientEventsHandler.clientEventsSessionID);
			System.Collections.Generic.Dictionary<string, string> lockedRegister;
			Monitor.Enter(lockedRegister = ClientEventsHandler.eventRegister);
			try
			{
				// Local mappings are dropped after the server call, so later events for these ids
				// find no bus.
				ClientEventsHandler.eventRegister.Clear();
			}
			finally
			{
				Monitor.Exit(lockedRegister);
			}
		}
		public static void Register(string eventId, string localBusName)
		{
			// A null id or bus name is ignored without error.
			if (eventId == null || localBusName == null)
			{
				return;
			}
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread<string, string>(new System.Action<string, string>(ClientEventsHandler.Register), eventId, localBusName);
				return;
			}
			if (!ClientEventsHandler.IsApplicationContextValid())
			{
				return;
			}
			object lockedSyncRoot;
			Monitor.Enter(lockedSyncRoot = ClientEventsHandler.registerLock);
			try
			{
				// Re-registering an id replaces its bus. Example: Register("a", "b1") followed by
				// Register("a", "b2") sends later "a" events to b2 only.
				if (!ClientEventsHandler.eventRegister.ContainsKey(eventId))
				{
					ClientEventsHandler.eventRegister.Add(eventId, localBusName);
				}
				else
				{
					ClientEventsHandler.eventRegister[eventId] = localBusName;
				}
			}
			finally
			{
				Monitor.Exit(lockedSyncRoot);
			}
			SilverServices.ClientEventsService.RegisterForEvent(SilverServices.Context, ClientEventsHandler.ClientEventSessionId, eventId);
			// Fetches right away, so events already queued for the session reach the new bus
			// without waiting for the timer.
			ClientEventsHandler.HandleEvents();
		}
		public static void UnRegister(string eventId)
		{
			if (eventId == null)
			{
				return;
			}
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread<string>(new System.Action<string>(ClientEventsHandler.UnRegister), eventId);
				return;
			}
			if (!ClientEventsHandler.IsApplicationContextValid())
			{
				return;
			}
			bool wasRegistered = false;
			Monitor.Enter(ClientEventsHandler.registerLock);
			try
			{
				if (ClientEventsHandler.eventRegister.ContainsKey(eventId))
				{
					wasRegistered = true;
					ClientEventsHandler.eventRegister.Remove(eventId);
				}
			}
			finally
			{
				Monitor.Exit(ClientEventsHandler.registerLock);
			}
			// The server is told only when the id was mapped locally, so unregistering an unknown
			// id makes no service call.
			if (wasRegistered)
			{
				SilverServices.ClientEventsService.UnRegisterForEvent(SilverServices.Context, ClientEventsHandler.ClientEventSessionId, eventId);
			}
		}
		public static void StartPolling()
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(ClientEventsHandler.lockObject, ref lockTaken);
				// Polling cannot start before a session is registered.
				if (!ClientEventsHandler.connected)
				{
					return;
				}
				if (!ClientEventsHandler.poolingEnabled)
				{
					// The flag is set before GetNow, so the DoWork it leads to sees polling
					// enabled and arms the timer for the next round.
					ClientEventsHandler.poolingEnabled = true;
					ClientEventsHandler.GetNow();
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(ClientEventsHandler.lockObject);
				}
			}
		}
		public static void StopPolling()
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(ClientEventsHandler.lockObject, ref lockTaken);
				if (ClientEventsHandler.poolingEnabled)
				{
					// Disarms the timer; a DoWork that is already running sees the cleared flag
					// and does not re-arm it.
					ClientEventsHandler.timer.Change(Timeout.Infinite, Timeout.Infinite);
					ClientEventsHandler.poolingEnabled = false;
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(ClientEventsHandler.lockObject);
				}
			}
		}
		public static void Ping()
		{
			// Sends the folders that the navigation service reports as visible, together with the
			// session id.
			string[] visibleFolders = LocalServicesHelper.NavigationService.GetVisibleFolders();
			SilverServices.ClientEventsService.PingWithFolders(SilverServices.Context, ClientEventsHandler.ClientEventSessionId, visibleFolders);
		}
		public static void Echo()
		{
			SilverServices.ClientEventsService.Echo();
		}
		public static bool IsPoolingEnabled
		{
			get
			{
				bool lockTaken = false;
				bool result;
				try
				{
					System.Threading.Monitor.Enter(ClientEventsHandler.lockObject, ref lockTaken);
					result = ClientEventsHandler.poolingEnabled;
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(ClientEventsHandler.lockObject);
					}
				}
				return result;
			}
		}
		public static void GetNow()
		{
			// Moves itself to a worker thread, then runs DoWork directly instead of waiting for
			// the timer; DoWork re-arms the timer afterwards if polling is enabled.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(new System.Action(ClientEventsHandler.GetNow));
				return;
			}
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(ClientEventsHandler.lockObject, ref lockTaken);
				if (!ClientEventsHandler.connected)
				{
					return;
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(ClientEventsHandler.lockObject);
				}
			}
			ClientEventsHandler.DoWork(null);
		}
		public static string ClientEventSessionId
		{
			get
			{
				return ClientEventsHandler.clientEventsSessionID;
			}
		}
		private static void DoWork(object state)
		{
			// During shutdown this check also stops polling, and the fetch is skipped.
			if (!ClientEventsHandler.IsApplicationContextValid())
			{
				return;
			}
			// Disarms the timer before fetching, so a slow fetch cannot overlap another timer
			// callback.
			ClientEventsHandler.timer.Change(Timeout.Infinite, Timeout.Infinite);
			bool lockTaken;
			try
			{
				ClientEventsHandler.HandleEvents();
			}
			finally
			{
				// Runs even if the fetch throws, so polling continues while enabled; the next
				// round is timed from the end of this one.
				lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(ClientEventsHandler.lockObject, ref lockTaken);
					if (ClientEventsHandler.poolingEnabled)
					{
						ClientEventsHandler.timer.Change((int)ClientEventsHandler.POOLING_INTERVAL.TotalMilliseconds, Timeout.Infinite);
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(ClientEventsHandler.lockObject);
					}
				}
			}
		}
		private static void SendNotificationsForEvents(DataPair[] events)
		{
			// A null or empty batch sends nothing.
			if (events == null || events.Length <= 0)
			{
				return;
			}
			for (int i = 0; i < events.Length; i++)
			{
				DataPair dataPair = events[i];
				// Each event is matched by its Name. A match sends its OutputValue to the mapped
				// bus; an unmatched name is only logged.
				if (ClientEventsHandler.eventRegister.ContainsKey(dataPair.Name))
				{
					NotificationBusRepository.Send(ClientEventsHandler.eventRegister[dataPair.Name], dataPair.OutputValue);
				}
				else
				{
					ClientEventsHandler.log.LogDebug((object) null, "No bus registered for event {0}.", new object[]
					{
						dataPair.Name
					});
				}
			}
		}
		private static void HandleEvents()
		{
			// Fetching always happens on a worker thread.
			if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
			{
				DecisionsFramework.SL.SilverDispatcher.StartThread(new System.Action(ClientEventsHandler.HandleEvents));
				return;
			}
			bool reEnterLockTaken;
			lock (lockObject)
			{
				// While another fetch is running, this call returns at once instead of waiting or
				// queueing.
				if (ClientEventsHandler.accessCount > 0)
				{
					ClientEventsHandler.log.LogDebug((object) null, "Handle Events exiting, accountCount = {0}", new object[]{ClientEventsHandler.accessCount});
					return;
				}
				Interlocked.Exchange(ref ClientEventsHandler.accessCount, 1);
			}
			try
			{
				DataPair[] eventsForSession;
				try
				{
					ClientEventsHandler.log.LogDebug((object) null, "getting events for session {0}", new object[]{ClientEventsHandler.clientEventsSessionID});
					eventsForSession = SilverServices.ClientEventsService.GetEventsForSession(SilverServices.Context, ClientEventsHandler.ClientEventSessionId);
					ClientEventsHandler.log.LogDebug((object) null, "{0} events were received. Processing events now.", new object[]{eventsForSession.Length});
					ClientEventsHandler.lastPollTime = DateTime.UtcNow;
					ClientEventsHandler.SendNotificationsForEvents(eventsForSession);
					// Reached only when fetching and dispatching did not throw.
					SilverUtils.IsSHMAvailable = true;
				}
				catch (Exception ex)
				{
					// Fetch failures are rethrown on the UI thread, so they surface there (the
					// application's unhandled-error handler) instead of ending the worker thread.
					SilverDispatcher.BeginInvoke(null, delegate
					{
						throw ex;
					});
				}
			}
			finally
			{
				reEnterLockTaken = false;
				try
				{
					Monitor.Enter(ClientEventsHandler.lockObject, ref reEnterLockTaken);
					// Cleared in finally so that a failed fetch does not block later fetches.
					Interlocked.Exchange(ref ClientEventsHandler.accessCount, 0);
				}
				finally
				{
					if (reEnterLockTaken)
					{
						Monitor.Exit(ClientEventsHandler.lockObject);
					}
				}
			}
		}
		private static bool IsApplicationContextValid()
		{
			// Stopping polling here means timer callbacks stop rescheduling once shutdown starts.
			if (SilverUtils.IsApplicationShutingDown)
			{
				ClientEventsHandler.StopPolling();
				return false;
			}
			return true;
		}
		/// <summary>
		/// Re-creates the server side of the current session under the same session id. The event
		/// ids are copied under the register lock, the service is reset, and the session and all
		/// ids are registered again. One fetch is then scheduled 250 ms later, and it runs even
		/// when polling is off; DoWork re-arms the timer only if polling is enabled.
		/// </summary>
		public static void RestoreSession()
		{
			string[] registeredEvents = null;
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(ClientEventsHandler.registerLock, ref lockTaken);
				registeredEvents = System.Linq.Enumerable.ToArray<string>(ClientEventsHandler.eventRegister.Keys);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(ClientEventsHandler.registerLock);
				}
			}
			SilverServices.ResetClientEventsService();
			SilverServices.ClientEventsService.RegisterSession(SilverServices.Context, ClientEventsHandler.ClientEventSessionId);
			SilverServices.ClientEventsService.RegisterForEvents(SilverServices.Context, ClientEventsHandler.ClientEventSessionId, registeredEvents);
			ClientEventsHandler.timer.Change(250, Timeout.Infinite);
		}
	}
}
