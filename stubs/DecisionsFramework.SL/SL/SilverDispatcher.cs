// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): runs work on the UI thread
// (Send: blocking until done; inline when already there or when no UI dispatcher exists, as in a test) and
// on background threads (StartThread, whose escaping exception goes to the application's UnhandledException on
// the UI thread; StartSafeThread and SafeSend log an exception and show it instead).
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DecisionsFramework.SL
{
    public static partial class SilverDispatcher
    {
        private static readonly Log log = new Log("SilverDispatcher");
        private static Dispatcher dispatcher;

        /// <summary>Raised with the exception a safe call (StartSafeThread, SafeSend, SafeInvoke) caught, so the application can show it.</summary>
        public static event Action<Exception> ShowException;

        /// <summary>Takes the calling thread's dispatcher as the UI dispatcher (called on the UI thread at start-up).</summary>
        public static void Initialize()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>The UI thread's dispatcher; by default the running application's.</summary>
        public static Dispatcher Dispatcher
        {
            get
            {
                if (dispatcher == null && Application.Current != null)
                    dispatcher = Application.Current.Dispatcher;
                return dispatcher;
            }
            set { dispatcher = value; }
        }

        public static bool IsOnUIThread
        {
            get
            {
                Dispatcher d = Dispatcher;
                return d == null || d.CheckAccess();
            }
        }

        public static void Send(Action action)
        {
            Dispatcher d = Dispatcher;
            if (d == null || d.CheckAccess())
                action();
            else
                d.Invoke(action);
        }

        public static void Send<T>(Action<T> action, T arg) { Send(() => action(arg)); }
        public static void Send<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2) { Send(() => action(arg1, arg2)); }
        public static void Send<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) { Send(() => action(arg1, arg2, arg3)); }
        public static void Send<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4) { Send(() => action(arg1, arg2, arg3, arg4)); }

        public static void Send<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) { Send(() => action(arg1, arg2, arg3, arg4, arg5)); }

        /// <summary>
        /// Queues the action on the thread of <paramref name="owner"/> (the UI thread) and returns at once;
        /// runs it inline when there is no dispatcher.
        /// </summary>
        public static void BeginInvoke(DependencyObject owner, Action action)
        {
            Dispatcher d = owner != null ? owner.Dispatcher : Dispatcher;
            if (d == null)
                action();
            else
                d.BeginInvoke(action);
        }

        public static void BeginInvoke<T>(DependencyObject owner, Action<T> action, T arg) { BeginInvoke(owner, () => action(arg)); }

        /// <summary>Queues the action on the UI thread; an exception it throws is logged.</summary>
        public static void SafeInvoke(Action action)
        {
            BeginInvoke(null, () => RunSafe(action));
        }

        public static void SafeSend(Action action)
        {
            Send(() => RunSafe(action));
        }

        public static void SafeSend<T>(Action<T> action, T arg) { SafeSend(() => action(arg)); }
        public static void SafeSend<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2) { SafeSend(() => action(arg1, arg2)); }
        public static void SafeSend<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) { SafeSend(() => action(arg1, arg2, arg3)); }

        public static void StartThread(Action action)
        {
            // As in Silverlight, an exception escaping the thread reaches the application's UnhandledException: it is
            // raised again on the UI thread (without a UI dispatcher, as in a test, it stays on this thread).
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Dispatcher d = Dispatcher;
                    if (d == null)
                        throw;
                    d.BeginInvoke(new Action(() => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw()));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static void StartThread<T>(Action<T> action, T arg) { StartThread(() => action(arg)); }
        public static void StartThread<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2) { StartThread(() => action(arg1, arg2)); }
        public static void StartThread<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) { StartThread(() => action(arg1, arg2, arg3)); }
        public static void StartThread<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4) { StartThread(() => action(arg1, arg2, arg3, arg4)); }

        public static void StartSafeThread(Action action)
        {
            StartThread(() => RunSafe(action));
        }

        public static void StartSafeThread<T>(Action<T> action, T arg) { StartSafeThread(() => action(arg)); }
        public static void StartSafeThread<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2) { StartSafeThread(() => action(arg1, arg2)); }
        public static void StartSafeThread<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) { StartSafeThread(() => action(arg1, arg2, arg3)); }
        public static void StartSafeThread<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4) { StartSafeThread(() => action(arg1, arg2, arg3, arg4)); }

        private static void RunSafe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "Unhandled exception: " + ex.Message);
                Action<Exception> handler = ShowException;
                if (handler != null) handler(ex);
            }
        }
    }
}
