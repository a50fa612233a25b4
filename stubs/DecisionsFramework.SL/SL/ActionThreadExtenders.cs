// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): starting an action on a
// background thread as an extension of the delegate (action.StartThread()).
using System;

namespace DecisionsFramework.SL
{
    public static class ActionThreadExtenders
    {
        public static void StartThread(this Action action)
        {
            SilverDispatcher.StartThread(action);
        }
    }
}
