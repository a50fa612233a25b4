/*
 * Carries a client's TCP connection to the server over the asynchronous socket API, with connect,
 * receive and send each finishing in completion callbacks. Connect opens a new socket, and once
 * the connect completes, ProcessConnect calls Initialize. Initialize sends a Name packet and
 * starts a receive loop that reuses one 256-byte buffer and hands each chunk of bytes to the base
 * class. FlushSendBuffer packs every queued packet into one buffer and sends it, with a flag
 * marking a send in progress. Incoming packets are routed through the handler map passed to
 * Connect.
 */
namespace Welnotec.Core.Remote
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using NorbeTix.UI;
    using NorbeTix.UI.Logging;
    using DecisionsFramework;
    using DecisionsFramework.ServiceLayer.Services.ClientEvents;

    /// <summary>
    /// This Socket Client will be used by Silverlight apps to communicate with the Server.
    /// </summary>
    public class SilverSocketClient : SocketClient
    {
        private readonly Log logger;
        /// <summary>
        /// One args object serves every receive on every connection; its Completed handler routes
        /// Receive completions to ProcessReceive.
        /// </summary>
        private readonly SocketAsyncEventArgs receiveSocketAsyncEventArgs;
        private readonly byte[] receiveBuffer;
        private byte[] sendBuffer;
        /// <summary>
        /// 1 while an asynchronous send is outstanding and 0 otherwise; FlushSendBuffer sets it and
        /// the send's completion clears it.
        /// </summary>
        private int sendAsyncInProgress;
        private MessageHandlerMap registeredHandlers;

        /// <summary>
        /// The last connect failure, kept so that repeated failures with the same error are logged
        /// once.
        /// </summary>
        private SocketError lastSocketError = SocketError.Success;

        public SilverSocketClient()
        {
            this.logger = SilverLog.CreateLog("SilverSocketClient");

            this.receiveSocketAsyncEventArgs = new SocketAsyncEventArgs();
            this.receiveBuffer = new byte[256];
            this.receiveSocketAsyncEventArgs.SetBuffer(this.receiveBuffer, 0, this.receiveBuffer.Length);
            this.receiveSocketAsyncEventArgs.Completed += this.OnSocketEventArgsCompleted;
            this.receiveSocketAsyncEventArgs.UserToken = null;

            // Initialize so that a heartbeat is not detected right away.
            this.LastHeartbeatOn = DateTime.UtcNow.AddSeconds(3);
        }

        private void Initialize(Socket socket)
        {
            // Marks the base connected flag and adopts the socket before anything is sent on it.
            Interlocked.Exchange(ref this.connected, 1);
            this.socket = socket;
            // A null instance name goes out as a zero-length UTF-8 payload.
            byte[] nameBytes = Encoding.UTF8.GetBytes(this.InstanceName ?? string.Empty);
            DataPacket namePkg = new DataPacket(MessageTypes.Name, nameBytes.Length);
            namePkg.Buffer = nameBytes;
            this.Send(namePkg);

            // ReceiveAsync returns false when it finished synchronously; Completed is then not
            // raised, so the result is processed here directly.
            bool willRaiseEvent = this.socket.ReceiveAsync(this.receiveSocketAsyncEventArgs);
            if (!willRaiseEvent)
            {
                this.ProcessReceive(this.receiveSocketAsyncEventArgs);
            }
        }

        private void OnSocketEventArgsCompleted(object sender, SocketAsyncEventArgs e)
        {
            switch (e.LastOperation)
            {
                case SocketAsyncOperation.Connect:
                    this.ProcessConnect(e);
                    break;

                case SocketAsyncOperation.Send:
                    break;

                case SocketAsyncOperation.Receive:
                    this.ProcessReceive(e);
                    break;

                default:
                    // Any other operation is unexpected on these args, so it throws rather than
                    // being ignored.
                    throw new Exception("Invalid operation completed");
            }
        }

        protected override MessageHandlerDelegate GetMessageHandler(MessageTypes messageType)
        {
            // Looks handlers up in the map most recently given to Connect.
            return this.registeredHandlers[messageType];
        }

        public override void Connect(string host, int port, MessageHandlerMap map)
        {
            this.registeredHandlers = map;

            // A fresh identifier for each connection attempt; SilverSocketManager's Welcome
            // handler replaces it with the server's value.
            this.UniqueID = Guid.NewGuid();
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            SocketAsyncEventArgs connectArgs = new SocketAsyncEventArgs();
            connectArgs.Completed += this.OnSocketEventArgsCompleted;
            connectArgs.RemoteEndPoint = new DnsEndPoint(host, port, AddressFamily.InterNetwork);
            // The socket travels in UserToken so ProcessConnect can hand it to Initialize.
            connectArgs.UserToken = socket;

            socket.ConnectAsync(connectArgs);
        }

        public override void FlushSendBuffer()
        {
            if (this.sendQueue.Count == 0)
            {
                return;
            }

            // When a send is already in flight, the queue is left untouched, and packets queued
            // meanwhile wait for a later FlushSendBuffer call.
            if (this.sendAsyncInProgress == 1)
            {
                return;
            }

            Interlocked.Exchange(ref this.sendAsyncInProgress, 1);

            this.sendBuffer = new byte[0];
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    this.logger.LogDebug(null, string.Format("Sending {0} message(s)", this.sendQueue.Count));
                    while (this.sendQueue.Count > 0)
                    {
                        DataPacket dataPacket = this.sendQueue.Dequeue();
                        // BinaryWriter.Write(byte[]) adds no length prefix, so packets sit back to
                        // back; packet byte arrays of 12 and 40 bytes give a 52-byte buffer.
                        bw.Write(DataPacket.GetDataPacketBytes(dataPacket));
                    }
                    this.sendBuffer = ms.ToArray();
                }
            }

            if (this.sendBuffer.Length > 0)
            {
                try
                {
                var args = new SocketAsyncEventArgs();
                    args.SetBuffer(this.sendBuffer, 0, this.sendBuffer.Length);
                    args.Completed += (sender, e) => Interlocked.Exchange(ref this.sendAsyncInProgress, 0);
                // A synchronous completion does not raise Completed, so the flag is cleared here
                // instead.
                if (!this.socket.SendAsync(args))
                {
                    Interlocked.Exchange(ref this.sendAsyncInProgress, 0);
                }
            }
            catch (SocketException)
            {
                this.Disconnect();
            }
            }
        }

        private void ProcessConnect(SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {
                try
                    {
                    this.Initialize(e.UserToken as Socket);
                }
                catch (Exception ex)
                {
                    this.logger.LogException(this, ex);
                }

                // The outcome event follows the socket's actual state, so one is raised even when
                // Initialize threw.
                if (this.socket != null && this.socket.Connected)
                {
                    this.RaiseConnectedEvent();
                }
                else
                {
                    this.RaiseDisconnectedEvent();
                }
            }
            else
            {
                // Logs only when the error differs from the previous failure, so a reconnect loop
                // hitting the same error writes one line.
                if (e.SocketError != this.lastSocketError)
                {
                    this.logger.LogError(null, string.Format("Socket not connected. Reason: {0}", e.SocketError));
                }
                this.lastSocketError = e.SocketError;
                this.RaiseDisconnectedEvent();
            }
        }

        private void ProcessReceive(SocketAsyncEventArgs e)
        {
            try
            {
                // Zero bytes on a completed receive means the remote side closed the connection,
                // so the client disconnects.
                if (e.BytesTransferred > 0)
            {
                    // Passes only the BytesTransferred bytes of this read.
                    byte[] received = new byte[e.BytesTransferred];
                    Array.Copy(e.Buffer, e.Offset, received, 0, e.BytesTransferred);
                    // A 100-byte read into the 256-byte buffer yields a 100-byte array here.
                    this.ProcessReceivedBytes(received);
                    if (this.socket.Connected)
                    {
                        // The same args are re-armed for the next read; a synchronous completion
                        // recurses here instead of waiting for Completed.
                        bool willRaiseEvent = this.socket.ReceiveAsync(e);
                        if (!willRaiseEvent)
                        {
                            this.ProcessReceive(e);
                        }
            }
        }
        else
        {
            this.Disconnect();
        }
        }
            catch (CommunicationException)
            {
                // Communication errors end the connection without logging; other exceptions are
                // logged first.
                this.Disconnect();
            }
            catch (Exception ex)
            {
                this.logger.LogException(this, ex);
                this.Disconnect();
            }
        }
    }
}
