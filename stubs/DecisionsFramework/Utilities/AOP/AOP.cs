// Stand-in for the outside framework's method interception state (DecisionsFramework.Utilities.AOP).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DecisionsFramework.Utilities.AOP
{
    /// <summary>A member that an interceptor passed through.</summary>
    public class AOPMemberInfo
    {
        public AOPMemberInfo(MethodInfo methodInfo) { MethodInfo = methodInfo; }
        public MethodInfo MethodInfo { get; private set; }
    }

    public static class AOPGlobal
    {
        [ThreadStatic]
        private static AOPMemberInfo lastMemberInfo;

        /// <summary>The member most recently intercepted on this thread, or null.</summary>
        public static AOPMemberInfo LastMemberInfo
        {
            get { return lastMemberInfo; }
            set { lastMemberInfo = value; }
        }
    }

    public static class AspectProxyFactory
    {
        [ThreadStatic]
        private static int callStack;

        /// <summary>Depth of intercepted calls on this thread.</summary>
        public static int CallStack
        {
            get { return callStack; }
            set { callStack = value; }
        }
    }

    /// <summary>Logs entry into the methods of the marked class; keeps the methods entered on this thread.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class LogBeforeMethodAttribute : Attribute
    {
        [ThreadStatic]
        private static Stack<MethodBase> entered;

        public static Stack<MethodBase> Entered
        {
            get { return entered ?? (entered = new Stack<MethodBase>()); }
        }

        public static void Clear() { entered = null; }
    }

    /// <summary>Logs the exit from the methods of the marked class.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class LogAfterMethodAttribute : Attribute
    {
    }
}

namespace DecisionsFramework.Utilities.AOP.Impl
{
    /// <summary>Dates in the marked operation's reply are sent as they are, not moved into the user's time zone.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class DoNotTranslateDateAttribute : Attribute
    {
    }
}
