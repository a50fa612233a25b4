// Stand-in for the outside framework's client-side helpers that generated Silverlight service clients call
// (assembly DecisionsFramework.SL): the call profiler (DecisionsFramework.ClientsProfiler) and the retry policy of
// retry-safe operations (DecisionsFramework.SL.Utilities.CallRetryController).
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

namespace DecisionsFramework
{
    /// <summary>
    /// Each generated client call registers itself, marks when it goes out and when it is done; the time of each
    /// finished call is logged at debug level.
    /// </summary>
    public static class ClientsProfiler
    {
        private class ApiCall
        {
            public string Contract;
            public string Method;
            public DateTime Calling;
        }

        private static readonly Log log = new Log("ClientsProfiler");
        private static readonly Dictionary<string, ApiCall> calls = new Dictionary<string, ApiCall>();
        private static long lastId;

        /// <summary>Registers a call of contract.method and returns its id.</summary>
        public static string CreateApiCall(string contract, string method)
        {
            string id = Interlocked.Increment(ref lastId).ToString();
            lock (calls)
                calls[id] = new ApiCall { Contract = contract, Method = method, Calling = DateTime.Now };
            return id;
        }

        /// <summary>The call goes out now.</summary>
        public static void CallingApi(string callId)
        {
            lock (calls)
            {
                ApiCall call;
                if (calls.TryGetValue(callId, out call))
                    call.Calling = DateTime.Now;
            }
        }

        /// <summary>The call has ended; logs its time and forgets it.</summary>
        public static void Done(string callId)
        {
            ApiCall call;
            lock (calls)
            {
                if (!calls.TryGetValue(callId, out call))
                    return;
                calls.Remove(callId);
            }
            log.LogDebug(null, "{0}.{1} took {2}ms", call.Contract, call.Method, (DateTime.Now - call.Calling).TotalMilliseconds);
        }
    }
}

namespace DecisionsFramework.SL.Utilities
{
    /// <summary>
    /// Decides whether a failed call of a retry-safe operation is made again: after a communication failure or a
    /// time-out (not a fault the server sent), up to MaxAttempts attempts in all.
    /// </summary>
    public class CallRetryController
    {
        private static readonly CallRetryController instance = new CallRetryController();
        private readonly Log log = new Log("CallRetryController");
        private readonly HashSet<string> failing = new HashSet<string>();

        public static CallRetryController Instance
        {
            get { return instance; }
        }

        public int MaxAttempts { get; set; } = 3;

        public bool MustRetry(Exception ex, int attemptsMade, string contract, string method)
        {
            bool transient = (ex is CommunicationException && !(ex is FaultException)) || ex is TimeoutException;
            if (!transient || attemptsMade >= MaxAttempts)
                return false;
            lock (failing)
                failing.Add(contract + "." + method);
            log.LogDebug(null, "retrying {0}.{1} after attempt {2}: {3}", contract, method, attemptsMade, ex.Message);
            return true;
        }

        /// <summary>The operation succeeded; it no longer counts as failing.</summary>
        public void Done(string contract, string method)
        {
            lock (failing)
                failing.Remove(contract + "." + method);
        }
    }
}
