using System;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Core
{
	public sealed partial class ClientEventsHandler
	{
		private static DateTime lastPollTime = DateTime.UtcNow;

		/// <summary>
		/// Whole seconds since events were last fetched from the server.
		/// </summary>
		public static int SecondsSinceLastPoll
		{
			get { return (int)(DateTime.UtcNow - ClientEventsHandler.lastPollTime).TotalSeconds; }
		}

		/// <summary>
		/// A message from the server's push channel (or a stand-in for one): on a wakeup the
		/// server has events waiting, on a heartbeat the client checks for missed ones; either way
		/// the events are fetched now.
		/// </summary>
		public static void HandleCommunicationEvent(CommunicationEvent communicationEvent)
		{
			ClientEventsHandler.GetNow();
		}

		/// <summary>
		/// Registers every locally registered event with the server session again (events
		/// registered before the session was set up), then fetches what is waiting.
		/// </summary>
		public static void RegisterAllPendingEvents()
		{
			// A blocking service call: off the UI thread, as the other calls here.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(RegisterAllPendingEvents);
				return;
			}
			string[] registeredEvents;
			lock (ClientEventsHandler.registerLock)
				registeredEvents = ClientEventsHandler.eventRegister.Keys.ToArray();
			if (registeredEvents.Length > 0)
				SilverServices.ClientEventsService.RegisterForEvents(SilverServices.Context, ClientEventsHandler.ClientEventSessionId, registeredEvents);
			ClientEventsHandler.GetNow();
		}
	}
}
