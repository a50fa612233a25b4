// Stand-in for the outside framework's client-side helpers that generated Silverlight service clients call
// (assembly DecisionsFramework.SL): the retry policy of retry-safe operations (DecisionsFramework.SL.Utilities.
// CallRetryController). The call profiler (DecisionsFramework.ClientsProfiler) is the .NET client stand-in's file,
// compiled into this assembly too (see the project file).
using System;
using System.Collections.Generic;
using System.ServiceModel;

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
