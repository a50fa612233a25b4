// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the factory the service
// clients go through. The real one opens WCF channels to the server at BaseUrl; the server can't be had
// here, so the factory keeps an in-process registry instead. Each service has a contract interface
// (IXxxServiceContract, the operations the client calls) and a client class (XxxServiceClient) whose
// methods hand the call to whatever a host or a test registered for the contract
// (ServiceClientFactory.RegisterService<IXxxServiceContract>(impl)). With nothing registered, a call fails
// with EndpointNotFoundException ("No server: ..."), the error a client gets when the server can't be
// reached, and the client passes it on to its caller. Contracts and clients are partial, so the
// operations another part calls can be added beside them.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;

namespace DecisionsFramework.SL
{
    public sealed partial class ServiceClientFactory
    {
        private static readonly ServiceClientFactory instance = new ServiceClientFactory();
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>Address of the server the clients would call; kept for callers that read or set it.</summary>
        public static string BaseUrl { get; set; }

        /// <summary>Binding of every generated client that has none of its own.</summary>
        public static System.ServiceModel.Channels.Binding Binding { get; set; } = new BasicHttpBinding();

        /// <summary>
        /// Generated clients of operations whose replies the server compresses call this on their endpoint. The in-process
        /// server stand-in answers uncompressed, so the endpoint keeps WCF's own serialization.
        /// </summary>
        public static void AttachCustomSerialization(System.ServiceModel.Description.ServiceEndpoint endpoint)
        {
        }

        /// <summary>When on, each call's timing is logged at debug level.</summary>
        public static bool EnableProfiling { get; set; }

        public static ServiceClientFactory GetInstance()
        {
            return instance;
        }

        public IServiceFetcher GetServiceFetcherClient()
        {
            return new ServiceFetcherClient();
        }

        /// <summary>Makes <paramref name="implementation"/> answer every call of contract TContract.</summary>
        public static void RegisterService<TContract>(TContract implementation) where TContract : class
        {
            if (implementation == null) throw new ArgumentNullException("implementation");
            lock (services) services[typeof(TContract)] = implementation;
        }

        public static void UnregisterService<TContract>() where TContract : class
        {
            lock (services) services.Remove(typeof(TContract));
        }

        /// <summary>
        /// The registered implementation of TContract; with none, throws the "no server" fault that the
        /// clients pass on to their callers.
        /// </summary>
        public static TContract GetService<TContract>(string operation) where TContract : class
        {
            object service;
            lock (services) services.TryGetValue(typeof(TContract), out service);
            if (service == null)
                throw new EndpointNotFoundException(string.Format(
                    "No server: nothing implements {0} for the call {1} (BaseUrl '{2}'). Register one with ServiceClientFactory.RegisterService.",
                    typeof(TContract).FullName, operation, BaseUrl));
            return (TContract)service;
        }
    }

    /// <summary>
    /// Base of the service clients: each call looks up the contract's implementation through the
    /// factory, logs like the generated clients do, and passes errors on to the caller.
    /// </summary>
    public abstract partial class ServiceClientBase<TContract> where TContract : class
    {
        private readonly Log log;

        protected ServiceClientBase()
        {
            log = new Log(GetType().Name);
        }

        public string Url { get; set; }

        protected TResult Invoke<TResult>(string operation, Func<TContract, TResult> call)
        {
            TResult result = default(TResult);
            Invoke(operation, new Action<TContract>(service => result = call(service)));
            return result;
        }

        protected void Invoke(string operation, Action<TContract> call)
        {
            DateTime start = DateTime.Now;
            try
            {
                log.LogDebug(null, "[CLIENT] [{0}] calling", operation);
                call(ServiceClientFactory.GetService<TContract>(operation));
            }
            catch (Exception ex)
            {
                log.LogError(null, ex, "[CLIENT] [" + operation + "] error calling");
                throw;
            }
            finally
            {
                if (ServiceClientFactory.EnableProfiling)
                    log.LogDebug(null, "[CLIENT] [{0}] [END] : {1}s", operation, Math.Round((DateTime.Now - start).TotalSeconds, 2));
            }
        }
    }
}
