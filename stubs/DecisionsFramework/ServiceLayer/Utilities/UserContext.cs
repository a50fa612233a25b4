// Stand-in for the outside framework's user context types (DecisionsFramework.ServiceLayer.Utilities).
using System;
using System.Runtime.Serialization;
using System.Threading;
using DecisionsFramework.ServiceLayer.Services.Accounts;

namespace DecisionsFramework.ServiceLayer.Utilities
{
    /// <summary>The caller's identity as passed to service operations: the signed-in account.</summary>
    [DataContract]
    public class AbstractUserContext
    {
        [DataMember]
        public Account Account { get; set; }

        public Account GetAccount() { return Account; }
    }

    /// <summary>The user context of the request running on the current thread.</summary>
    public static class UserContextHolder
    {
        private static readonly ThreadLocal<AbstractUserContext> current = new ThreadLocal<AbstractUserContext>();

        public static AbstractUserContext Current
        {
            get { return current.Value; }
            set { current.Value = value; }
        }

        public static void Clear() { current.Value = null; }
    }

    /// <summary>Per-thread record of the objects found invalid during the current request.</summary>
    public static class ValidationEngine
    {
        [ThreadStatic]
        private static System.Collections.Generic.HashSet<object> invalid;

        public static System.Collections.Generic.HashSet<object> Invalid
        {
            get { return invalid ?? (invalid = new System.Collections.Generic.HashSet<object>()); }
        }

        public static void InvalidateAll() { invalid = null; }
    }

    /// <summary>Holds one settings object of each type for the process.</summary>
    public static class ModuleSettingsAccessor<T> where T : new()
    {
        private static T settings = new T();

        public static T GetSettings() { return settings; }
    }
}
