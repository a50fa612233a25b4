// Stand-in for the outside framework's exception and fault types (DecisionsFramework namespace).
using System;
using System.Runtime.Serialization;

namespace DecisionsFramework
{
    /// <summary>An error that carries a numeric code for the client.</summary>
    public class FrameworkException : Exception
    {
        public FrameworkException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public int ErrorCode { get; private set; }
    }

    /// <summary>Fault detail sent to clients in place of an exception.</summary>
    [DataContract]
    public class FrameworkFault
    {
        [DataMember] public int ErrorCode { get; set; }
        [DataMember] public string Message { get; set; }
    }

    public class InitializationInProgressException : Exception
    {
        public InitializationInProgressException(string message) : base(message) { }
    }

    public class InvalidUserSessionException : Exception
    {
        public InvalidUserSessionException(string message) : base(message) { }
    }
}
