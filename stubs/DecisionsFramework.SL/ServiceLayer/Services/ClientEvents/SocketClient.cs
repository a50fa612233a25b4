// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the push channel to the
// server's client-events socket. The framework part here is the message framing: a packet is a 4-byte
// message type, a 4-byte payload length (both little-endian) and the payload. SocketClient queues packets
// to send, cuts received bytes into packets and hands each to the handler registered for its type; a
// subclass owns the socket itself.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace DecisionsFramework.ServiceLayer.Services.ClientEvents
{
    public enum MessageTypes
    {
        Name = 1,
        Welcome = 2,
        Heartbeat = 3,
        Wakeup = 4,
        Ack = 5
    }

    public partial class DataPacket
    {
        public const int HeaderLength = 8;

        public DataPacket(MessageTypes messageType, int length)
        {
            MessageType = messageType;
            Buffer = new byte[length];
        }

        public MessageTypes MessageType { get; private set; }
        public byte[] Buffer { get; set; }

        /// <summary>The packet as sent on the wire: type, payload length, payload.</summary>
        public static byte[] GetDataPacketBytes(DataPacket packet)
        {
            byte[] payload = packet.Buffer ?? new byte[0];
            byte[] bytes = new byte[HeaderLength + payload.Length];
            BitConverter.GetBytes((int)packet.MessageType).CopyTo(bytes, 0);
            BitConverter.GetBytes(payload.Length).CopyTo(bytes, 4);
            payload.CopyTo(bytes, HeaderLength);
            return bytes;
        }
    }

    public delegate void MessageHandlerDelegate(SocketClient socket, DataPacket packet);

    /// <summary>The handler of each message type; a type with none gives null.</summary>
    public partial class MessageHandlerMap
    {
        private readonly Dictionary<MessageTypes, MessageHandlerDelegate> handlers = new Dictionary<MessageTypes, MessageHandlerDelegate>();

        public void Add(MessageTypes messageType, MessageHandlerDelegate handler)
        {
            handlers[messageType] = handler;
        }

        public MessageHandlerDelegate this[MessageTypes messageType]
        {
            get
            {
                MessageHandlerDelegate handler;
                return handlers.TryGetValue(messageType, out handler) ? handler : null;
            }
        }
    }

    public abstract partial class SocketClient
    {
        private readonly List<byte> received = new List<byte>();

        /// <summary>1 while connected, 0 otherwise (set with Interlocked).</summary>
        protected int connected;
        protected Socket socket;
        protected readonly Queue<DataPacket> sendQueue = new Queue<DataPacket>();

        public event EventHandler Connected;
        public event EventHandler Disconnected;

        public string InstanceName { get; set; }
        public Guid UniqueID { get; set; }
        public DateTime LastHeartbeatOn { get; set; }

        public bool IsConnected
        {
            get { return connected == 1 && socket != null && socket.Connected; }
        }

        public abstract void Connect(string host, int port, MessageHandlerMap map);

        public abstract void FlushSendBuffer();

        protected abstract MessageHandlerDelegate GetMessageHandler(MessageTypes messageType);

        /// <summary>Queues a packet; FlushSendBuffer sends the queue.</summary>
        public void Send(DataPacket packet)
        {
            lock (sendQueue) sendQueue.Enqueue(packet);
        }

        /// <summary>Closes the socket and raises Disconnected if it was connected.</summary>
        public virtual void Disconnect()
        {
            bool wasConnected = Interlocked.Exchange(ref connected, 0) == 1;
            Socket current = socket;
            socket = null;
            if (current != null)
            {
                try { current.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
                current.Close();
            }
            if (wasConnected) RaiseDisconnectedEvent();
        }

        /// <summary>
        /// Adds received bytes to what came before and dispatches every complete packet to its handler;
        /// an incomplete packet waits for more bytes.
        /// </summary>
        protected void ProcessReceivedBytes(byte[] bytes)
        {
            var packets = new List<DataPacket>();
            lock (received)
            {
                received.AddRange(bytes);
                while (received.Count >= DataPacket.HeaderLength)
                {
                    byte[] header = received.GetRange(0, DataPacket.HeaderLength).ToArray();
                    int length = BitConverter.ToInt32(header, 4);
                    if (length < 0) throw new InvalidOperationException("Malformed packet: negative length.");
                    if (received.Count < DataPacket.HeaderLength + length) break;
                    var packet = new DataPacket((MessageTypes)BitConverter.ToInt32(header, 0), length);
                    received.CopyTo(DataPacket.HeaderLength, packet.Buffer, 0, length);
                    received.RemoveRange(0, DataPacket.HeaderLength + length);
                    packets.Add(packet);
                }
            }
            foreach (DataPacket packet in packets)
            {
                MessageHandlerDelegate handler = GetMessageHandler(packet.MessageType);
                if (handler != null) handler(this, packet);
            }
        }

        protected void RaiseConnectedEvent()
        {
            EventHandler handler = Connected;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected void RaiseDisconnectedEvent()
        {
            EventHandler handler = Disconnected;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
