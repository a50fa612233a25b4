// Test data: a module service as CreateModule finds it, by [AutoRegisterService], with its data contract.
using System.Runtime.Serialization;
using System.ServiceModel;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Acme.Services
{
    /// <summary>
    /// The operation's return type, so its Text member is what a call brings back.
    /// </summary>
    [DataContract]
    public class Greeting
    {
        [DataMember]
        public string Text { get; set; }
    }

    [ServiceContract]
    public interface IGreetingService
    {
        /// <summary>
        /// The single operation; the SL client test expects BeginGreet, EndGreet and a synchronous
        /// Greet for it.
        /// </summary>
        [OperationContract]
        [MethodRetrySafe]
        Greeting Greet(string name);
    }

    /// <summary>
    /// Registered under the name GreetingService with IGreetingService as its contract.
    /// </summary>
    [AutoRegisterService("GreetingService", typeof(IGreetingService))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class GreetingService : IGreetingService
    {
        public Greeting Greet(string name)
        {
            return new Greeting { Text = "Hello " + name };
        }
    }
}
