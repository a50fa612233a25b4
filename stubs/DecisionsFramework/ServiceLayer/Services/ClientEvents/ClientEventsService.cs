// Stand-in for the outside framework's client event broadcast policy (DecisionsFramework.ServiceLayer.Services.ClientEvents).
using System;

namespace DecisionsFramework.ServiceLayer.Services.ClientEvents
{
    public enum ThreadBroadcastPolicy
    {
        BroadcastToAll,
        BroadcastToNone
    }

    public static class ClientEventsService
    {
        [ThreadStatic]
        private static ThreadBroadcastPolicy policy;

        /// <summary>The policy for events raised on the current thread.</summary>
        public static ThreadBroadcastPolicy GetThreadBroadcastPolicy() { return policy; }
        public static void SetThreadBroadcastPolicy(ThreadBroadcastPolicy value) { policy = value; }
    }
}
