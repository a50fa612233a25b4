// Stand-in for the outside framework's service attributes (DecisionsFramework.ServiceLayer.Utilities).
using System;
using System.Linq;
using System.ServiceModel;

namespace DecisionsFramework.ServiceLayer.Utilities
{
    /// <summary>Marks a service class to host, with its service name and (optionally) its contract interface.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class AutoRegisterServiceAttribute : Attribute
    {
        public AutoRegisterServiceAttribute(string name)
        {
            Name = name;
        }

        public AutoRegisterServiceAttribute(string name, Type interfaceType)
        {
            Name = name;
            InterfaceType = interfaceType;
        }

        public string Name { get; private set; }
        public Type InterfaceType { get; private set; }

        /// <summary>The named contract interface, else the first [ServiceContract] interface the service implements.</summary>
        public Type GetInterfaceFor(Type serviceType)
        {
            if (InterfaceType != null)
                return InterfaceType;
            return serviceType.GetInterfaces().FirstOrDefault(i => i.GetCustomAttributes(typeof(ServiceContractAttribute), true).Length > 0);
        }
    }

    /// <summary>The operation may be called again after a communication failure.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodRetrySafeAttribute : Attribute
    {
    }

    /// <summary>The operation's reply is sent in compressed form to platform clients.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodCompressReplyAttribute : Attribute
    {
    }

    /// <summary>The operation requires a signed-in user context as its first argument.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RegisterUserAttribute : Attribute
    {
    }
}
