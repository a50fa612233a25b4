// Stand-in for the outside framework's client call profiler (DecisionsFramework.ClientsProfiler), built into both
// DecisionsFramework.Net and DecisionsFramework.SL: each generated client call registers itself, marks when it goes
// out and when it is done; the time of each finished call is logged at debug level.
using System;
using System.Collections.Generic;
using System.Threading;

namespace DecisionsFramework
{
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
            log.LogDebug(null, string.Format("{0}.{1} took {2}ms", call.Contract, call.Method, (DateTime.Now - call.Calling).TotalMilliseconds));
        }
    }
}
