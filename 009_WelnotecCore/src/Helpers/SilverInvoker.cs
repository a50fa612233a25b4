namespace Welnotec.Core.Helpers
{
    using System;
    using DecisionsFramework.SL;
    using NorbeTix.UI.Controls;

    /// <summary>
    /// Runs client work where it belongs, with any exception it throws logged and shown in the error popup
    /// instead of escaping: SafeExecuteAsync on a background thread (service calls), SafeExecuteUI on the UI
    /// thread, SafeExecute in place.
    /// </summary>
    public static class SilverInvoker
    {
        /// <summary>Runs the action on a background thread.</summary>
        public static void SafeExecuteAsync(Action action)
        {
            SilverDispatcher.StartThread(() => Run(action));
        }

        public static void SafeExecuteAsync<T>(Action<T> action, T arg)
        {
            SafeExecuteAsync(() => action(arg));
        }

        public static void SafeExecuteAsync<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            SafeExecuteAsync(() => action(arg1, arg2));
        }

        public static void SafeExecuteAsync<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            SafeExecuteAsync(() => action(arg1, arg2, arg3));
        }

        public static void SafeExecuteAsync<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            SafeExecuteAsync(() => action(arg1, arg2, arg3, arg4));
        }

        public static void SafeExecuteAsync<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
        {
            SafeExecuteAsync(() => action(arg1, arg2, arg3, arg4, arg5));
        }

        /// <summary>Runs the action on the UI thread (in place when already there) and waits for it.</summary>
        public static void SafeExecuteUI(Action action)
        {
            SilverDispatcher.Send(() => Run(action));
        }

        public static void SafeExecuteUI<T>(Action<T> action, T arg)
        {
            SafeExecuteUI(() => action(arg));
        }

        public static void SafeExecuteUI<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            SafeExecuteUI(() => action(arg1, arg2));
        }

        /// <summary>Runs the action on the calling thread.</summary>
        public static void SafeExecute(Action action)
        {
            Run(action);
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                SilverErrorPopup.ShowException(ex);
            }
        }
    }
}
