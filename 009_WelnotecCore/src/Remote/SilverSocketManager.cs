/*
 * Owns the one socket client for the app and keeps it connected, switching ClientEventsHandler to
 * polling whenever the socket drops. Initialize hands InitializeSocket to
 * SilverDispatcher.StartThread. InitializeSocket records the endpoint, registers handlers for
 * Welcome, Heartbeat and Wakeup packets, replaces any previous client and starts connecting. The
 * client's Connected and Disconnected events drive a one-shot reconnect timer whose delay grows by
 * a second per failure, up to five seconds. The wakeup and heartbeat handlers stamp the times that
 * PortalStateCheck reads to judge staleness, and Shutdown stops the timer and unsubscribes from
 * the client.
 */
namespace Welnotec.Core.Remote
{
    using System;
    using System.ServiceModel;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using NorbeTix.UI;
    using NorbeTix.UI.Core;
    using DecisionsFramework;
    using DecisionsFramework.SL;
    using DecisionsFramework.ServiceLayer.Services.ClientEvents;

    public class SilverSocketManager : IApplicationService
    {
        private static Log logger = new Log("SilverSocketManager");

        private static object lockObject = new object();
        private static SilverSocketManager instance = null;
        /// <summary>
        /// Passed to the client on every Connect, so handlers registered in InitializeSocket serve
        /// each reconnect.
        /// </summary>
        private readonly MessageHandlerMap registeredHandlers = new MessageHandlerMap();
        private Timer reconnectTimer = null;
        private string serverIp;
        private int serverPort;
        private string instanceName;
        private SocketClient socket;
        /// <summary>
        /// Set by Shutdown and cleared for each new client. While it is true, disconnects start no
        /// polling or reconnect, and incoming messages are dropped by HandleMessage.
        /// </summary>
        private volatile bool shuttingDown = false;

        /// <summary>
        /// Current reconnect delay in seconds: reset to 0 by a successful connect and raised by
        /// ScheduleReconect up to MAX_RECONNECT_INTERVAL_IN_SECONDS.
        /// </summary>
        private int reconnectInSeconds = 0;
        private readonly int MAX_RECONNECT_INTERVAL_IN_SECONDS = 5;

        DateTime lastWakupCall;
        DateTime lastHeartbeatCall;

        private SilverSocketManager()
        {
        }

        public static SilverSocketManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                            instance = new SilverSocketManager();
                    }
                }

                return instance;
            }
        }

        public void Initialize()
        {
            // Uses the built-in default host and port with an empty instance name.
            Initialize(SERVER_IP, SERVER_PORT, string.Empty);
        }

        public void Initialize(string serverIp, int serverPort, string instanceName)
        {
            SilverDispatcher.StartThread<string, int, string>(this.InitializeSocket, serverIp, serverPort, instanceName);
        }

        public void Shutdown()
        {
            // Set before disconnecting so that a Disconnected event raised during teardown is
            // ignored; the handlers are also unsubscribed.
            this.shuttingDown = true;
            if (this.reconnectTimer != null)
            {
                this.reconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
                this.reconnectTimer.Dispose();
                this.reconnectTimer = null;
            }
            if (this.socket != null)
            {
                this.socket.Connected -= this.OnSocketConnected;
                this.socket.Disconnected -= this.OnSocketDisconnected;
                try
                {
                    this.socket.Disconnect();
                    // If Disconnect throws, the exception is swallowed and the field keeps the old
                    // client.
                    this.socket = null;
                }
                catch { }
            }
        }

        public bool IsConnected
        {
            get
            {
                return this.socket != null && this.socket.IsConnected;
            }
        }

        public int Port
        {
            get
            {
                // Reports the configured port only while a client exists, and -1 otherwise.
                return this.socket != null ? this.serverPort : -1;
            }
        }

        public int SecondsSinceLastWakeup
        {
            get { return ((int)(DateTime.UtcNow - lastWakupCall).TotalSeconds); }
        }
        internal int SecondsSinceLastCommunicationEvent
        {
            get { 
                // Takes the later of the two stamps; with a wakeup 10 seconds ago and a heartbeat
                // 30 seconds ago it returns 10, truncated to whole seconds.
                DateTime LastComm = this.lastWakupCall < this.lastHeartbeatCall ? this.lastHeartbeatCall : this.lastWakupCall; 
                return ((int)(DateTime.UtcNow - LastComm).TotalSeconds); }
        }



        private void InitializeSocket(string serverIp, int serverPort, string instanceName)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            this.instanceName = instanceName;

            this.registeredHandlers.Add(MessageTypes.Welcome, OnWelcome);
            this.registeredHandlers.Add(MessageTypes.Heartbeat, OnHeartbeat);
            this.registeredHandlers.Add(MessageTypes.Wakeup, OnWakeup);

            if (this.socket != null)
            {
                // An existing socket is shut down first. This also sets shuttingDown, which is
                // cleared again below for the new socket.
                this.Shutdown();
            }
            this.shuttingDown = false;
            this.socket = new SilverSocketClient();

            this.socket.InstanceName = instanceName;
            this.socket.Connected += OnSocketConnected;
            this.socket.Disconnected += OnSocketDisconnected;

            this.socket.Connect(this.serverIp, this.serverPort, this.registeredHandlers);

            // The reconnect timer is created disarmed; only ScheduleReconect gives it a due time.
            this.reconnectTimer = new Timer(OnReconnectTimerTick, null, Timeout.Infinite, Timeout.Infinite);
            // Both stamps start at now, so SecondsSinceLastCommunicationEvent counts from 0 for
            // the new client.
            this.lastWakupCall = DateTime.UtcNow;
            this.lastHeartbeatCall = DateTime.UtcNow;
        }

        internal void Disconnect()
        {
            if (this.socket != null)
                this.socket.Disconnect();
        }

        const string SERVER_IP = "127.0.0.1";
        const int SERVER_PORT = 4530;

        private void OnReconnectTimerTick(object state)
        {
            // if we are coming out of a suspension then we want to try to initiate a couple of echo's
            // before we initiate a reconnect, since we very likely do not have a connection yet
            // but would very likely be able to fix the connection before resetting it, at the very
            // least we might not come out of the suspension in the same browser session.
            if (this.reconnectTimer != null)
                this.reconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // When SilverUtils.IsSHMAvailable holds, three echoes go out 150 ms apart, blocking
            // the timer thread for about 450 ms before the reconnect.
            if (SilverUtils.IsSHMAvailable)
            {
                for (int reconnectAttempt = 0; reconnectAttempt < 3; reconnectAttempt++)
                {
                    ClientEventsHandler.Echo();
                    Thread.Sleep(150);
                }
            }
            // Reconnects with the same client object, which opens a fresh socket and reuses the
            // stored handler map.
            this.socket.Connect(this.serverIp, this.serverPort, this.registeredHandlers);
        }

        private void OnSocketConnected(object sender, EventArgs e)
        {
            // A Connected event from a client that reports no connection is treated as a failure
            // and rescheduled.
            if (sender is SocketClient && ((SocketClient)sender).IsConnected)
            {
                logger.LogInfo(null, "Socket connected.");
                this.reconnectInSeconds = 0;
                // A working socket replaces polling, and the backoff restarts at one second on the
                // next failure.
                ClientEventsHandler.StopPolling();
            }
            else
            {
                this.ScheduleReconect();
            }
        }

        private void OnSocketDisconnected(object sender, EventArgs e)
        {
            if (this.shuttingDown)
            {
                return;
            }

            logger.LogInfo(null, "Socket disconnected.");

            // Polling covers the gap until the socket returns.
            ClientEventsHandler.StartPolling();

            this.ScheduleReconect();
        }

        private void ScheduleReconect()
        {
            // Successive failures give delays of 1, 2, 3, 4, 5, 5, ... seconds; the timer is
            // one-shot, so each failure arms exactly one attempt.
            if (this.reconnectInSeconds < this.MAX_RECONNECT_INTERVAL_IN_SECONDS)
                this.reconnectInSeconds++;

            if (this.reconnectTimer != null)
            {
                this.reconnectTimer.Change(this.reconnectInSeconds * 1000, Timeout.Infinite);
            }
        }

        private void OnWelcome(SocketClient socket, DataPacket packet)
        {
            logger.LogDebug(null, "Handling Welcome message");
            // The Welcome payload becomes the client's UniqueID; Guid(byte[]) needs exactly 16
            // bytes and throws otherwise.
            socket.UniqueID = new Guid(packet.Buffer);
            this.SendAck();
        }

        private void OnWakeup(SocketClient socket, DataPacket packet)
        {
            logger.LogDebug(null, "Handling Wakeup message");
            this.lastWakupCall = DateTime.UtcNow;
            this.HandleMessage(CommunicationEvent.Wakeup);
        }

        private void OnHeartbeat(SocketClient socket, DataPacket packet)
        {
            logger.LogDebug(null, "Handling Heartbeat message");
            // Sets both the client's LastHeartbeatOn and the stamp read by
            // SecondsSinceLastCommunicationEvent.
            this.socket.LastHeartbeatOn = this.lastHeartbeatCall = DateTime.UtcNow;
            this.HandleMessage(CommunicationEvent.Heartbeat);
        }

        private void SendAck()
        {
            // The session id goes out as UTF-16 bytes, unlike the UTF-8 name the client sends, and
            // the Ack is flushed at once rather than waiting for another send.
            byte[] idBytes = Encoding.Unicode.GetBytes(ClientEventsHandler.ClientEventSessionId);
            DataPacket replyPacket = new DataPacket(MessageTypes.Ack, idBytes.Length);
            Array.Copy(idBytes, replyPacket.Buffer, idBytes.Length);
            this.socket.Send(replyPacket);
            this.socket.FlushSendBuffer();
        }

        private void HandleMessage(CommunicationEvent communicationEvent)
        {
            if (!shuttingDown)
            {
                try
                {
                    ClientEventsHandler.HandleCommunicationEvent(communicationEvent);
                }
                catch (CommunicationException) { throw; }
                catch (Exception ex)
                {
                    logger.LogException(null, ex, "Error Calling ClientEventsHandler.HandleCommunicationEvent");
                }
            }
        }

        /// <summary>
        /// Does nothing; the connection starts only when Initialize is called.
        /// </summary>
        public void StartService(ApplicationServiceContext context)
        {
            // n/a
        }

        public void StopService()
        {
            this.Shutdown();
        }
    }
}
