/*
 * Watches server communication from a background timer that first fires 40 seconds after the
 * singleton is created and then every 40 seconds. Each tick measures how long the client has gone
 * without traffic. When SilverSocketManager reports no connection, it uses ClientEventsHandler's
 * poll age. Otherwise it uses the age of the newer of the manager's last wakeup or heartbeat. Past
 * 25 seconds it raises a heartbeat communication event, and on a connected socket it also drops
 * the socket and switches ClientEventsHandler to polling. StopService halts the timer.
 */
using NorbeTix.UI.Contexts;
using System;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using NorbeTix.UI;
using DecisionsFramework;

namespace NorbeTix.UI.Core
{
    public class PortalStateCheck : IApplicationService
    {
        private static Log logger = new Log("PortalStateCheck");
        private static object lockObject = new object();
        private static PortalStateCheck instance;

        private Timer stateCheckThread;
        /// <summary>
        /// Tick period, longer than the 25-second staleness limit, so a stale link is caught at an
        /// age somewhere between 26 and 65 seconds.
        /// </summary>
        private readonly TimeSpan STATE_CHECK_INTERVAL = TimeSpan.FromSeconds(40);

        private PortalStateCheck()
        {
            // The timer starts here, so the first read of Instance begins the checks; StartService
            // plays no part.
            this.stateCheckThread = new Timer(OnStateCheckTimerTick, null, STATE_CHECK_INTERVAL, STATE_CHECK_INTERVAL);
        }

        public static PortalStateCheck Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                            instance = new PortalStateCheck();
                    }
                }
                return instance;
            }
        }

        private void OnStateCheckTimerTick(object state)
        {
            try
            {
                int secondsSinceLastEvent;

                if (!Welnotec.Core.Remote.SilverSocketManager.Instance.IsConnected)
                {
                    secondsSinceLastEvent = ClientEventsHandler.SecondsSinceLastPoll;

                    // Ages are whole seconds, so 25 still counts as healthy and 26 is the first
                    // stale value.
                    if (secondsSinceLastEvent > 25)
                    {
                        ClientEventsHandler.HandleCommunicationEvent(CommunicationEvent.Heartbeat);

                        try
                        {
                            logger.LogError(null, string.Format("Polling mode is enabled but no message received in {0} seconds.", STATE_CHECK_INTERVAL.TotalSeconds));
                        }
                        catch { }//log might not be available..
                    }
                }
                else
                {
                    secondsSinceLastEvent = Welnotec.Core.Remote.SilverSocketManager.Instance.SecondsSinceLastCommunicationEvent;

                    if (secondsSinceLastEvent > 25)
                    {
                        ClientEventsHandler.HandleCommunicationEvent(CommunicationEvent.Heartbeat);


                        try
                        {
                            logger.LogError(null, string.Format("Socket is connected but no message received in {0} seconds. Recycling socket.", STATE_CHECK_INTERVAL.TotalSeconds));
                        }
                        catch { }//log might not be available..

                        // The socket is dropped and ClientEventsHandler is switched to polling, so
                        // events keep arriving while no socket is in use.
                        Welnotec.Core.Remote.SilverSocketManager.Instance.Disconnect();
                        ClientEventsHandler.StartPolling();

                    }
                }

                try
                {
                    logger.LogDebug(null, string.Format("{0} seconds since last server communication.", secondsSinceLastEvent));
                }
                catch { }//log might not be available..
            }
            catch (Exception ex)
            {
                // Catches anything thrown by the checks so it does not escape the timer callback,
                // and the timer keeps firing on its period.
                logger.LogError(null, ex, "Error while checking portal state.");
            }
        }

        public void StartService(ApplicationServiceContext context)
        {
            // n/a
        }

        public void StopService()
        {
            if (this.stateCheckThread != null)
            {
                // The timer is stopped before disposal. Once the field is null, nothing in this
                // class creates a new one, so the checks stay off for the life of the singleton.
                this.stateCheckThread.Change(Timeout.Infinite, Timeout.Infinite);
                this.stateCheckThread.Dispose();
                this.stateCheckThread = null;
            }
        }
    }
}
