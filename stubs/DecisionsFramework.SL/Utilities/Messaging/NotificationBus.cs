// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): named in-process message
// buses. A message sent on a bus passes its converters, then goes to each listener whose type it is, on
// the thread the listener asked for (a background listener's fault reaches the application's UnhandledException, as
// StartThread's do).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DecisionsFramework.SL;

namespace DecisionsFramework.Utilities.Messaging
{
    public enum MessageThreadOption
    {
        /// <summary>On the UI thread.</summary>
        UI,
        /// <summary>On the UI thread.</summary>
        UIThread,
        /// <summary>Posted to the synchronization context current when the listener was added (inline without one).</summary>
        SyncronizationContext,
        /// <summary>On a background thread.</summary>
        BackgroundThread,
        /// <summary>On a background thread.</summary>
        AnySeparateThread,
        /// <summary>On a background thread.</summary>
        Background,
        /// <summary>On the UI thread.</summary>
        MainThread = UIThread,
        /// <summary>On a background thread.</summary>
        NewThread = BackgroundThread,
        /// <summary>On a background thread.</summary>
        Asynchronous = BackgroundThread,
        /// <summary>On a background thread.</summary>
        Callback = BackgroundThread,
        /// <summary>On the thread that sends the message, before Send returns (a value of its own, not AnySeparateThread's).</summary>
        ImmediateMessageThread = Background + 1,
        /// <summary>Posted to the synchronization context current when the listener was added (inline without one).</summary>
        SpecificThread = SyncronizationContext,
        /// <summary>On a background thread.</summary>
        Async = BackgroundThread,
        /// <summary>On the thread that sends the message, before Send returns.</summary>
        Blocking = ImmediateMessageThread,
        /// <summary>On the UI thread, before Send returns.</summary>
        BlockingOnMainThread = UIThread,
        /// <summary>On the UI thread.</summary>
        SafeThread = UIThread,
        /// <summary>On a background thread (the listener takes any thread).</summary>
        AnyThread = BackgroundThread,
        /// <summary>Posted to the synchronization context current when the listener was added (inline without one).</summary>
        UsePosting = SyncronizationContext,
        /// <summary>On a background thread (the listener takes any thread).</summary>
        AnyThead = BackgroundThread,
        /// <summary>Posted to the synchronization context current when the listener was added (the subscriber's thread).</summary>
        CurrentThread = SyncronizationContext,
        /// <summary>On the thread that sends the message, before Send returns.</summary>
        Synchronous = ImmediateMessageThread,
        /// <summary>On the UI thread.</summary>
        CurrentUIThread = UIThread,
        /// <summary>On the UI thread.</summary>
        Dispatched = UIThread,
        /// <summary>On the UI thread.</summary>
        InvokeOnUIThread = UIThread,
        /// <summary>On the UI thread.</summary>
        MainDispatcher = UIThread,
        /// <summary>On the UI thread.</summary>
        PostOnUiThread = UIThread,
        /// <summary>On the UI thread.</summary>
        RunOnUIThread = UIThread,
        /// <summary>Posted to the synchronization context current when the listener was added (inline without one).</summary>
        SynchronizationContext = SyncronizationContext,
        Default = UIThread
    }

    public partial interface INotificationBus
    {
        string Name { get; }
        string AddListener<T>(Action<T> callback, MessageThreadOption threadOption);
        void RemoveListener(string listenerId);
        void RemoveListener<T>(string listenerId);
        void AddConverter<TFrom, TTo>(Func<TFrom, TTo> converter);
        void Send(object message);
    }

    public static partial class NotificationBusRepository
    {
        private static readonly Dictionary<string, INotificationBus> buses = new Dictionary<string, INotificationBus>();

        /// <summary>The bus of that name, made on first use.</summary>
        public static INotificationBus GetBus(string name)
        {
            lock (buses)
            {
                INotificationBus bus;
                if (!buses.TryGetValue(name, out bus))
                    buses[name] = bus = new NotificationBus(name);
                return bus;
            }
        }

        /// <summary>A new bus under that name, replacing any bus that had it.</summary>
        public static INotificationBus Create(string name)
        {
            lock (buses)
                return buses[name] = new NotificationBus(name);
        }

        public static void Send(string busName, object message)
        {
            GetBus(busName).Send(message);
        }

        private sealed class NotificationBus : INotificationBus
        {
            private sealed class Listener
            {
                public Type MessageType;
                public Action<object> Callback;
                public MessageThreadOption ThreadOption;
                public SynchronizationContext Context;
            }

            private readonly Dictionary<string, Listener> listeners = new Dictionary<string, Listener>();
            private readonly List<KeyValuePair<Type, Func<object, object>>> converters = new List<KeyValuePair<Type, Func<object, object>>>();

            public NotificationBus(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            public string AddListener<T>(Action<T> callback, MessageThreadOption threadOption)
            {
                string id = Guid.NewGuid().ToString();
                lock (listeners)
                    listeners[id] = new Listener
                    {
                        MessageType = typeof(T),
                        Callback = m => callback((T)m),
                        ThreadOption = threadOption,
                        Context = SynchronizationContext.Current
                    };
                return id;
            }

            public void RemoveListener(string listenerId)
            {
                if (listenerId == null) return;
                lock (listeners) listeners.Remove(listenerId);
            }

            public void RemoveListener<T>(string listenerId)
            {
                RemoveListener(listenerId);
            }

            public void AddConverter<TFrom, TTo>(Func<TFrom, TTo> converter)
            {
                lock (converters)
                    converters.Add(new KeyValuePair<Type, Func<object, object>>(typeof(TFrom), m => converter((TFrom)m)));
            }

            public void Send(object message)
            {
                lock (converters)
                    foreach (var converter in converters)
                        if (message != null && converter.Key.IsInstanceOfType(message))
                            message = converter.Value(message);

                Listener[] current;
                lock (listeners) current = listeners.Values.ToArray();
                foreach (Listener listener in current)
                {
                    if (message == null ? listener.MessageType.IsValueType : !listener.MessageType.IsInstanceOfType(message))
                        continue;
                    Deliver(listener, message);
                }
            }

            private static void Deliver(Listener listener, object message)
            {
                switch (listener.ThreadOption)
                {
                    case MessageThreadOption.UI:
                    case MessageThreadOption.UIThread:
                        SilverDispatcher.Send(() => listener.Callback(message));
                        break;
                    case MessageThreadOption.SyncronizationContext:
                        if (listener.Context != null)
                            listener.Context.Post(m => listener.Callback(m), message);
                        else
                            listener.Callback(message);
                        break;
                    case MessageThreadOption.ImmediateMessageThread:
                        listener.Callback(message);
                        break;
                    default:
                        SilverDispatcher.StartThread(() => listener.Callback(message));
                        break;
                }
            }
        }
    }
}
