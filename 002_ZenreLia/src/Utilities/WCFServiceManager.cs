/*
 * Builds, opens and tracks WCF ServiceHost objects in code, keyed by the full name of each
 * contract interface, and later looks up their bindings or endpoint URLs or shuts them down.
 * RegisterService turns EndPointDefinition objects into endpoints, adds metadata, error and
 * serializer behaviors, opens the host, and only then records it in the shared dictionary. The
 * lookup and unregister methods read or remove that same entry. Registration and unregistration
 * lock the single manager instance; the lookups do not. JSONInterceptor is an endpoint behavior
 * that rebuilds JSON message bodies and, on requests, rewrites ISO 8601 date strings into the WCF
 * \/Date(ms)\/ form before dispatch.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Linq;
using System.Xml;
using System.ServiceModel.Channels;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Utilities;
using DecisionsFramework;

namespace ZenreLia.Utilities
{
    /// <summary>
    /// This class is used to create and manage WCF services in a programmatic way. it doesn't use Config files.
    /// </summary>
    public class WCFServiceManager
    {
        public static bool IsInitilizationOn = false;

        /// <summary>
        /// Backing field for GetInstance; it stays null until the first call.
        /// </summary>
        static WCFServiceManager _instance = null;

        /// <summary>
        /// returns the singleton of the WCFServiceManager
        /// </summary>
        /// <returns></returns>
        public static WCFServiceManager GetInstance()
        {
            // Created on the first call and reused afterwards, so every caller shares one host
            // dictionary.
            if (_instance == null)
                _instance = new WCFServiceManager();
            return _instance;
        }
      
        /// <summary>
        /// Shared log, in the "Server" category, for every message this manager writes.
        /// </summary>
        Log _log = new Log("Server");

        /// <summary>
        /// assosiates service contracts with there serviceHost instances.
        /// </summary>
        private Dictionary<string, ServiceHost> hostByContractName = new Dictionary<string, ServiceHost>();

        /// <summary>
        /// Private, so the only way to get an instance is GetInstance.
        /// </summary>
        private WCFServiceManager()
        {
            
        }

        /// <summary>
        /// returns the  first endpoint that matches the BindingType that was passed in.
        /// </summary>
        /// <param name="serviceInfo">The ServiceInfo takes the interface name that is used to get the matching EndPointDefinition.  </param>
        /// <param name="bindingType"></param>
        /// <returns></returns>
        public EndPointDefinition GetServiceBinding(ServiceInfo serviceInfo, BindingType bindingType)
        {
            // Uses ServiceInterfaceName as the dictionary key. RegisterService stores hosts under
            // interfaceType.FullName, so this lookup only finds a host when the two strings match.
            return GetServiceBinding(serviceInfo.ServiceInterfaceName, bindingType);
        }

        /// <summary>
        /// returns the  first endpoint that matches the BindingType that was passed in.
        /// </summary>
        /// <param name="serviceInfo"></param>
        /// <param name="bindingType"></param>
        /// <returns></returns>
        public EndPointDefinition GetServiceBinding(string serviceContractName, BindingType bindingType)
        {
            // A null name throws instead of being treated as not registered.
            if (serviceContractName == null)
                throw new ArgumentNullException("serviceContractName");

            // An unknown contract is logged as a warning and returns null; it does not throw.
            if (!hostByContractName.ContainsKey(serviceContractName))
            {
                _log.LogWarn(this, "service " + serviceContractName + " is not registered.");
                return null;
            }
            ServiceHost host = hostByContractName[serviceContractName];
            EndPointDefinition endpointDefinition = null;
            // Each BindingType maps to a WCF binding class and, for the HTTP variants, a
            // listen-URI scheme. For example, BasicHTTPS takes the first BasicHttpBinding endpoint
            // whose ListenUri scheme is "https" and wraps it in a new BasicHTTPEndPointDefinition.
            // Any missing match returns null.
            switch (bindingType)
            {
                case BindingType.BasicHTTP:
                    // Plain HTTP and HTTPS share a binding class, so the scheme is what tells the
                    // two endpoints apart.
                    BasicHttpBinding basicHttpBindingHTTP = FindFirstBinding<BasicHttpBinding>(host, "http");
                    if (basicHttpBindingHTTP == null)
                    {
                        return null;
                    }
                    endpointDefinition = new BasicHTTPEndPointDefinition();
                    endpointDefinition.SetBinding(basicHttpBindingHTTP);
                    break;

                case BindingType.BasicHTTPS:
                    BasicHttpBinding basicHttpBindingHTTPS = FindFirstBinding<BasicHttpBinding>(host, "https");
                    if (basicHttpBindingHTTPS == null)
                    {
                        return null;
                    }
                    endpointDefinition = new BasicHTTPEndPointDefinition();
                    endpointDefinition.SetBinding(basicHttpBindingHTTPS);
                    break;

                case BindingType.NamedPipe:
                    // Named pipe and TCP lookups pass no scheme, so the first endpoint with that
                    // binding class wins.
                    NetNamedPipeBinding netNamedPipeBinding = FindFirstBinding<NetNamedPipeBinding>(host);
                    if (netNamedPipeBinding == null)
                    {
                        return null;
                    }
                    endpointDefinition = new NetNamedEndPointDefinition();
                    endpointDefinition.SetBinding(netNamedPipeBinding);
                    break;

                case BindingType.NetTcp:
                    NetTcpBinding netTcpBinding = FindFirstBinding<NetTcpBinding>(host);
                    if (netTcpBinding == null)
                    {
                        return null;
                    }
                    endpointDefinition = new NetTcpEndPointDefinition();
                    endpointDefinition.SetBinding(netTcpBinding);
                    break;

                case BindingType.WSHttp:
                    // WS endpoints are told apart by scheme, just like the basic HTTP ones.
                    WSHttpBinding wsBindingHttp = FindFirstBinding<WSHttpBinding>(host, "http");
                    if (wsBindingHttp == null)
                    {
                        return null;
                    }

                    endpointDefinition = new WSHTTPEndPointDefinition();
                    endpointDefinition.SetBinding(wsBindingHttp);
                    break;

                case BindingType.WSHttps:
                    WSHttpBinding wsBindingHttps = FindFirstBinding<WSHttpBinding>(host, "https");
                    if (wsBindingHttps == null)
                    {
                        return null;
                    }

                    endpointDefinition = new WSHTTPEndPointDefinition();
                    endpointDefinition.SetBinding(wsBindingHttps);
                    break;

                // Any BindingType other than these six throws rather than returning null.
                default:
                    throw new NotImplementedException("binding type not implemented");
            }

            // Holds a new definition object that carries the binding found on the running host.
            return endpointDefinition;
        }

        /// <summary>
        /// returns the url the points to the first endpoint that matches the BindingType that was passed in. or null if its not found.
        /// </summary>
        /// <param name="serviceInfo"></param>
        /// <param name="bindingType"></param>
        /// <returns></returns>
        public string GetServiceUrl(string serviceContractName, BindingType bindingType)
        {
            // A null name throws, the same as in GetServiceBinding.
            if (serviceContractName == null)
                throw new ArgumentNullException("serviceContractName");

            // Unlike GetServiceBinding, a missing contract is logged only at debug level before
            // returning null.
            if (!hostByContractName.ContainsKey(serviceContractName))
            {
                _log.LogDebug(this, "service " + serviceContractName + " is not registered.");
                return null;
            }
            ServiceHost host = hostByContractName[serviceContractName];
            ServiceEndpoint serviceEndpoint = null;
            // Same mapping from BindingType to binding class and scheme as GetServiceBinding, but
            // it keeps the endpoint so its address can be read.
            switch (bindingType)
            {
                case BindingType.BasicHTTP:
                    serviceEndpoint = FindFirstEndPoint<BasicHttpBinding>(host, "http");
                    break;

                case BindingType.BasicHTTPS:
                    serviceEndpoint = FindFirstEndPoint<BasicHttpBinding>(host, "https");
                    break;

                case BindingType.NamedPipe:
                    serviceEndpoint = FindFirstEndPoint<NetNamedPipeBinding>(host);
                    break;

                case BindingType.NetTcp:
                    serviceEndpoint = FindFirstEndPoint<NetTcpBinding>(host);
                    break;

                case BindingType.WSHttp:
                    serviceEndpoint = FindFirstEndPoint<WSHttpBinding>(host, "http");
                    break;

                case BindingType.WSHttps:
                    serviceEndpoint = FindFirstEndPoint<WSHttpBinding>(host, "https");
                    break;

                default:
                    throw new NotImplementedException("binding type not implemented");
            }

            // A host that exists but has no endpoint of the requested kind also yields null.
            if (serviceEndpoint == null)
            {
                _log.LogDebug(this, "endpoint " + bindingType + " not found in " + serviceContractName);
                return null;
            }

            // The endpoint's absolute address, which is the URL that RegisterService passed to
            // AddServiceEndpoint for it.
            return serviceEndpoint.Address.Uri.AbsoluteUri;
        }

        /// <summary>
        /// scans thru the endpoints and returns the first endpoint that matches the type and endpoint type. null if not found.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="host"></param>
        /// <param name="scheme"></param>
        /// <returns></returns>
        private T FindFirstBinding<T>(ServiceHost host)
        {
            // A null scheme makes the scheme test accept any endpoint of type T.
            return FindFirstBinding<T>(host, null);
        }
        /// <summary>
        /// Walks the endpoints in the order they were added, so if two endpoints match, the one
        /// registered first is returned.
        /// </summary>
        private T FindFirstBinding<T>(ServiceHost host, string scheme)
        {
            // Only the host description is read; the host's open or closed state does not matter
            // here.
            foreach (ServiceEndpoint endPoint in host.Description.Endpoints)
            {
                // The binding type test comes first; the scheme is compared only for endpoints
                // whose binding fits.
                if (endPoint.Binding is T)
                {
                    if (string.IsNullOrEmpty(scheme))
                    {
                        // The endpoint has already passed the type test, so this only returns its
                        // binding typed as T.
                        return (T)Convert.ChangeType(endPoint.Binding, typeof(T));
                    }
                    else if (endPoint.ListenUri.Scheme == scheme)
                        return (T)Convert.ChangeType(endPoint.Binding, typeof(T));
                }
            }
            // For the binding classes used above, default(T) is null, which the callers treat as
            // not found.
            return default(T);
        }

        /// <summary>
        /// scans thru the endpoints and returns the hfirstttp endpoint that matches the type. null if not found
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="host"></param>
        /// <param name="scheme"></param>
        /// <returns></returns>
        private ServiceEndpoint FindFirstEndPoint<T>(ServiceHost host)
        {
            // A null scheme accepts an endpoint of any scheme whose binding is a T.
            return FindFirstEndPoint<T>(host, null);
        }
        /// <summary>
        /// Same walk as FindFirstBinding, but it returns the endpoint itself so the caller can read
        /// its address.
        /// </summary>
        private ServiceEndpoint FindFirstEndPoint<T>(ServiceHost host, string scheme)
        {
            // Uri.Scheme is lower-case, so the literal "http" and "https" arguments match as
            // written.
            foreach (ServiceEndpoint endPoint in host.Description.Endpoints)
            {
                if (endPoint.Binding is T)
                {
                    if (string.IsNullOrEmpty(scheme))
                        return endPoint;
                    else if (endPoint.ListenUri.Scheme == scheme)
                        return endPoint;
                }
            }
            // No endpoint with a matching binding type and scheme.
            return null;
        }

        /// <summary>
        /// this method registers a WCFService to start listening for client requests according
        /// to its configuration.
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="serviceInstance"></param>
        /// <param name="serviceInfo"></param>
        /// <param name="endpoints"></param>
        /// <returns>Returns the metadata exchange uri. returns null if its metadata exchange is off</returns>
        public string RegisterService(string serviceName, object serviceInstance, Type interfaceType, EndPointDefinition[] endpoints, bool mexHttpGet)
        {
            // The lock covers the whole check, build, open and add sequence. Without it, two calls
            // could both pass the duplicate check for the same interface.
            lock (this)
            {

                // All argument checks run before any ServiceHost is created, so a bad call leaves
                // nothing half-built.
                if (endpoints == null)
                    throw new ArgumentNullException("endpoints");
                if (endpoints.Length == 0)
                    throw new ArgumentException("endpoints cannot be empty", "endpoints");
                if (serviceName == null)
                    throw new ArgumentNullException("serviceName");
                if (serviceInstance == null)
                    throw new ArgumentNullException("serviceInstance");

                // Hosts are keyed by interfaceType.FullName, not serviceName, so registering the
                // same interface under another name is also refused. This path returns null and
                // leaves the existing host untouched.
                if (this.hostByContractName.ContainsKey(interfaceType.FullName))
                {

                    if (this._log.IsInfoEnabled)
                        _log.LogInfo(this, "service " + serviceName + " is already registered");
                    return null;
                }

                // Only BasicHTTPEndPointDefinition entries supply base addresses. This query is
                // enumerated again by the Count() check below.
                var httpEndpoints = endpoints.Where(e => (e is BasicHTTPEndPointDefinition));
                var baseAddresses = new List<Uri>();
                bool httpIsRequired = false;
                bool httpsIsRequired = false;
                foreach (var httpEndpoint in httpEndpoints)
                {
                    // Each basic HTTP endpoint's full URL becomes a base address, so its scheme
                    // decides which metadata GET switch is turned on.
                    var baseAddress = new Uri(httpEndpoint.GetUrl(serviceName));
                    if (baseAddress.Scheme == "http")
                        httpIsRequired = true;
                    if (baseAddress.Scheme == "https")
                        httpsIsRequired = true;
                    // Base addresses keep the order of the endpoints array, which fixes which URL
                    // the method returns at the end.
                    baseAddresses.Add(baseAddress);
                }

                ServiceHost host;
                // HTTP metadata needs a base address to publish from, so mex requires at least one
                // basic HTTP endpoint.
                if (mexHttpGet)
                {
                    if (httpEndpoints == null || httpEndpoints.Count() == 0)
                        throw new Exception("cannot setup metadata exchange cause there's no http endpoint");
                    // The host wraps the given object instance rather than a service type, so all
                    // requests are served by that one object.
                    host = new ServiceHost(serviceInstance, baseAddresses.ToArray());
                }
                else
                    host = new ServiceHost(serviceInstance);

                //add mex metadata behavior
                if (mexHttpGet)
                {

                    // Metadata GET is enabled only for the schemes actually present among the base
                    // addresses. For example, a single https base address gives HttpsGetEnabled
                    // true and HttpGetEnabled false.
                    ServiceMetadataBehavior metadataBehavior = new ServiceMetadataBehavior();
                    metadataBehavior.HttpGetEnabled = httpIsRequired;
                    metadataBehavior.HttpsGetEnabled = httpsIsRequired;
                    this._log.LogDebug(this, "adding metadata behavior for service '{0}'", serviceName);
                    host.Description.Behaviors.Add(metadataBehavior);
                    // Makes the published metadata addresses follow the host name in the incoming
                    // request instead of the configured base address.
                    host.Description.Behaviors.Add(new UseRequestHeadersForMetadataAddressBehavior());
                }


                // Settings.GetSettings().UseCustomBehaviors is read separately here, per endpoint,
                // and again before fault contracts, and it gates all the framework-specific
                // behaviors.
                if (Settings.GetSettings().UseCustomBehaviors)
                {
                    //add unhandled error behavior
                    host.Description.Behaviors.Add(new UnHandledErrorCatcherBehavior());
                    // Added at host level, so the behavior applies to every endpoint of this
                    // service.
                    host.Description.Behaviors.Add(new CleanUserContextOnExitBehavior());
                }
                //add endpoints
                foreach (EndPointDefinition endpointDefinition in endpoints)
                {
                    // The endpoint address comes from the definition and the service name, the
                    // same call that produced the base addresses above.
                    string endPointAddress = endpointDefinition.GetUrl(serviceName);
                    if (this._log.IsDebugEnabled)
                        _log.LogDebug(this, "adding service endpoint at " + endPointAddress);

                    ServiceEndpoint curEndpoint;
                    try
                    {
                        // If adding an endpoint fails, the error is logged and rethrown wrapped.
                        // The host is then never opened or recorded, so a later retry is not
                        // blocked as a duplicate.
                        curEndpoint = host.AddServiceEndpoint(interfaceType, endpointDefinition.GetBinding(), endPointAddress);
                    }
                    catch (Exception ex)
                    {
                        if (this._log.IsErrorEnabled)
                            _log.LogError(this, ex, "error adding service endpoint " + endPointAddress);
                        throw new Exception("error adding service endpoint " + endPointAddress, ex);
                    }

                    //add silverlight fault behavior
                    this._log.LogDebug(null, "adding SilverlightFaultBehavior to endpoint '{0}'", curEndpoint.Name ?? "<NULL>");
                    // The Silverlight fault behavior is attached per endpoint, and only when
                    // custom behaviors are enabled.
                    if (Settings.GetSettings().UseCustomBehaviors)
                    {
                        curEndpoint.Behaviors.Add(new SilverlightFaultBehavior());
                    }

                    // Only web HTTP endpoints get a WebHttpBehavior; the XML subtype gets XML
                    // formats, and every other web endpoint gets JSON.
                    if (endpointDefinition is WebHTTPBindingEndPointDefinition)
                    {

                        if (endpointDefinition is XMLWebHttpEntpointDefinition)
                        { //use XML message format
                            var xmlBehavior = new WebHttpBehavior();
                            // Wrapped body style, fault exceptions and the help page are set the
                            // same way for the XML and JSON variants; only the formats differ.
                            xmlBehavior.DefaultBodyStyle = WebMessageBodyStyle.Wrapped;
                            xmlBehavior.DefaultOutgoingRequestFormat = WebMessageFormat.Xml;
                            xmlBehavior.DefaultOutgoingResponseFormat = WebMessageFormat.Xml;
                            xmlBehavior.FaultExceptionEnabled = true;
                            xmlBehavior.HelpEnabled = true;
                            curEndpoint.Behaviors.Add(xmlBehavior);
                        }
                        else
                        {
                            // JSON endpoints use JSON for both outgoing requests and responses.
                            WebHttpBehavior jsonBehavior = new WebHttpBehavior();
                            jsonBehavior.DefaultBodyStyle = WebMessageBodyStyle.Wrapped;
                            jsonBehavior.DefaultOutgoingRequestFormat = WebMessageFormat.Json;
                            jsonBehavior.DefaultOutgoingResponseFormat = WebMessageFormat.Json;
                            jsonBehavior.FaultExceptionEnabled = true;
                            jsonBehavior.HelpEnabled = true;
                            curEndpoint.Behaviors.Add(jsonBehavior);

                            // Only JSON web endpoints get the interceptor; when the endpoint is
                            // dispatched, it adds itself as a message inspector.
                            curEndpoint.Behaviors.Add(new JSONInterceptor());
                        }
                    }


                    //fix MaxObjectCount
                    if (curEndpoint != null && curEndpoint.Contract != null)
                    {
                        // Runs over every operation of the endpoint's contract, replacing its
                        // serializer behavior.
                        foreach (OperationDescription op in curEndpoint.Contract.Operations)
                        {
                            try
                            {
                                // Any existing DataContractSerializerOperationBehavior is removed
                                // first so the replacement is the one that takes effect.
                                DataContractSerializerOperationBehavior dataContractBehavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                                if (dataContractBehavior != null)
                                {
                                    op.Behaviors.Remove(dataContractBehavior);
                                }

                                // DateConversionSerializer is assigned to a
                                // DataContractSerializerOperationBehavior variable, so it is that
                                // type or derives from it.
                                dataContractBehavior = new DateConversionSerializer(op);

                                // Int32.MaxValue lifts the object-graph item limit for this
                                // operation.
                                dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                                op.Behaviors.Add(dataContractBehavior);
                            }
                            catch (Exception e)
                            {
                                // A failure here is only logged, per operation, and registration
                                // continues with the rest.
                                _log.LogWarn(this, String.Format("Could not adjust MAXOBJECTSINGRAPH for operation {0}", op.Name));
                                _log.LogWarn(this, e.ToString());
                            }
                            //end fix
                        }
                    }



                }

                // Fault contracts are added through the first endpoint's contract description, and
                // only when custom behaviors are enabled.
                if (host.Description.Endpoints.Count > 0)
                {
                    _log.LogDebug(null, "adding fault contracts to ContractDescription '{0}'", interfaceType.FullName);
                    try
                    {
                        if (Settings.GetSettings().UseCustomBehaviors)
                        {
                            DecisionsFramework.Utilities.ServiceTypeUtility.AddFrameworkFaultContracts(host.Description.Endpoints[0].Contract);
                        }
                    }
                    catch (Exception e)
                    {
                        // Unlike the serializer step, a fault-contract failure aborts registration
                        // after logging.
                        _log.LogError(null, e, String.Format("error adding fault contracts to ContractDescription '{0}'", interfaceType.FullName));
                        throw new Exception(String.Format("error adding fault contracts to ContractDescription '{0}'", interfaceType.FullName), e);
                    }
                }




                if (this._log.IsDebugEnabled)
                    _log.LogDebug(this, "starting service");
                try
                {
                    // If Open fails, the error is logged and rethrown, and the host is not added
                    // to the dictionary.
                    host.Open();
                }
                catch (Exception e)
                {
                    if (this._log.IsErrorEnabled)
                        this._log.LogError(this, e, "error starting service");
                    throw;
                }

                // The host is recorded only after it has opened, so lookups never see a host that
                // failed to start.
                this.hostByContractName.Add(interfaceType.FullName, host);

                // With mex on, this is the first basic HTTP endpoint's URL followed by "?wsdl".
                // For example, if that endpoint's URL is U, the method returns U + "?wsdl".
                // Without mex it returns null.
                return mexHttpGet ? host.BaseAddresses[0].AbsoluteUri + "?wsdl" : null;
            }
        }
        /// <summary>
        /// Shuts the host down gracefully by default, not forcibly.
        /// </summary>
        public void UnRegisterService(string serviceContractName)
        {
            UnRegisterService(serviceContractName, false);
        }
        /// <summary>
        /// lock is re-entrant, so UnRegisterAll can call this while already holding the same lock.
        /// </summary>
        public void UnRegisterService(string serviceContractName, bool forced)
        {
            lock (this)
            {
                if (serviceContractName == null)
                    throw new ArgumentNullException("serviceContractName");

                // Unlike the lookups, an unknown contract here is logged as an error and throws.
                if (!this.hostByContractName.ContainsKey(serviceContractName))
                {
                    if (this._log.IsErrorEnabled)
                        _log.LogError(this, "service " + serviceContractName + " is not registered. cannot unregister");
                    throw new Exception("Service " + serviceContractName + " is not registered. Cannot unregister.");
                }

                if (this._log.IsDebugEnabled)
                    _log.LogDebug(this, "stopping service");
                try
                {
                    // Abort tears the host down at once; Close lets it shut down gracefully and
                    // can itself throw.
                    if (forced)
                        this.hostByContractName[serviceContractName].Abort();
                    else
                        this.hostByContractName[serviceContractName].Close();
                }
                catch (Exception e)
                {

                    if (this._log.IsErrorEnabled)
                        this._log.LogError(this, e, "error stopping service");
                    // The original exception is rethrown after logging; the finally block still
                    // runs first.
                    throw;
                }
                finally
                {
                    // The entry is removed even when Close or Abort throws, so a host that failed
                    // to stop does not stay registered.
                    this.hostByContractName.Remove(serviceContractName);
                }
            }
        }

        /// <summary>
        /// shuts down all services
        /// </summary>

        public void UnRegisterAll(bool continueOnError)
        {
            // Shuts services down gracefully by default.
            UnRegisterAll(continueOnError, false);
        }

        /// <summary>
        /// shuts down all services
        /// </summary>
        public void UnRegisterAll(bool continueOnError, bool forced)
        {
            // Holding the lock for the whole loop keeps registrations from slipping in between two
            // unregistrations.
            lock (this)
            {
                // The keys are copied first because each UnRegisterService call removes an entry,
                // which would break a live enumeration of the dictionary.
                string[] services = hostByContractName.Keys.ToArray();
                foreach (string serviceCName in services)
                {
                    try
                    {
                        // Each call removes its entry even if stopping fails, because of the
                        // finally block in UnRegisterService.
                        UnRegisterService(serviceCName, forced);
                    }
                    catch (Exception e)
                    {
                        if (this._log.IsErrorEnabled)
                            _log.LogError(this, e, "error unregistering service " + serviceCName);

                        // When continueOnError is false, the first failure ends the loop. The
                        // services after it stay registered, while the failing one has already
                        // been removed.
                        if (!continueOnError)
                            throw e;
                    }
                }
            }
        }

        /// <summary>
        /// The key is the contract interface's full name; a null argument makes the dictionary
        /// lookup throw.
        /// </summary>
        public bool IsHosted(string serviceContractName)
        {
            return hostByContractName.ContainsKey(serviceContractName);
        }
    }

    /// <summary>
    /// Acts as both the endpoint behavior and the message inspector it installs, so one instance
    /// handles every message on its endpoint.
    /// </summary>
    public class JSONInterceptor : IDispatchMessageInspector, IEndpointBehavior
    {
        #region Initialization

        // Dates can be valid in WCF Format ( \/Date({epoch in millis})\/ ) or in ISO 8601
        // http://www.w3.org/TR/NOTE-datetime


        // This will actually evaluate true of almost any string.... 
        // Including "0-000000", but since that isn't likely to be used
        // as a date it isn't really worth the overhead.
        // ISO8601 string with time zone indicator: "2004-05-14T13:20:00-05:00"
        // \w*(\d{4})\D?(0[1-9]|1[0-2])\D?([12]\d|0[1-9]|3[01])(\D?([01]\d|2[0-3])\D?([0-5]\d)\D?([0-5]\d)?\D?(\d{3})?([zZ]|([\+-])([01]\d|2[0-3])\D?([0-5]\d)?)?)?\w*
        // WCF ( {"d":"\/Date(1377131104501)\/"} )
        // \\/Date\([0-9]*\+[0-9]*\)\\/

        private const string ISODateRegex = @"\w*(\d{4})\D?(0[1-9]|1[0-2])\D?([12]\d|0[1-9]|3[01])(\D?([01]\d|2[0-3])\D?([0-5]\d)\D?([0-5]\d)?\D?(\d{3})?([zZ]|([\+-])([01]\d|2[0-3])\D?([0-5]\d)?)?)?\w*";
        const string WCFDateRegex = @"\\\/Date\([0-9]*\+[0-9]*\)\\\/";

        #endregion

        #region Request Inspection

        /// <summary>
        /// Requests go through ChangeMessage with date rewriting turned on; the null return means
        /// no correlation state for BeforeSendReply.
        /// </summary>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // Make sure this message has a Json body
            ChangeMessage(ref request, true);

            return null;
        }

        #endregion

        #region Reply Inspection


        /// <summary>
        /// The Unix epoch in UTC, used as the zero point for the millisecond count in \/Date(ms)\/.
        /// </summary>
        DateTime baseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Replies are rebuilt from their JSON but never have their dates rewritten, because
        /// isRequest is false.
        /// </summary>
        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // Make sure this message has a Jsonized body
            ChangeMessage(ref reply, false);
        }

        #endregion

        #region IEndpointBehavior

        /// <summary>
        /// IEndpointBehavior requires this member; nothing needs checking.
        /// </summary>
        public void Validate(ServiceEndpoint endpoint)
        {
        }
        /// <summary>
        /// No binding parameters are needed.
        /// </summary>
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Adding the same instance means its request and reply hooks run for every message
            // dispatched on this endpoint.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }
        /// <summary>
        /// Client-side runtimes are left unchanged.
        /// </summary>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        #endregion

        /// <summary>
        /// If TryParse fails, date holds DateTime.MinValue and the matched text is returned
        /// unchanged. For example, "2004-05-14T13:20:00-05:00" becomes 18:20 UTC, which is 12552
        /// days and 66000 seconds after the epoch, giving \/Date(1084558800000)\/. A string with no
        /// offset is treated as local time by ToUniversalTime.
        /// </summary>
        private string ProcessDateStrings(Match match)
        {
            DateTime date = DateTime.MinValue;
            DateTime.TryParse(match.Value, out date);

            if (date != DateTime.MinValue)
            {
                TimeSpan ts = date.ToUniversalTime().Subtract(baseDate);

                return String.Format(@"\/Date({0})\/", ts.TotalMilliseconds);
            }

            return match.Value;

        }

        /// <summary>
        /// Only bodies marked as JSON are rebuilt; any other format returns an empty string and
        /// leaves the message untouched. The body is written out through a JSON writer to get its
        /// text.
        /// </summary>
        private string ChangeMessage(ref Message message, bool isRequest)
        {
            WebContentFormat bodyFormat = GetMessageContentFormat(message);
            if (bodyFormat == WebContentFormat.Json)
            {
                MemoryStream origStream = new MemoryStream();
                XmlDictionaryWriter xdw = JsonReaderWriterFactory.CreateJsonWriter(origStream);
                message.WriteMessage(xdw);
                xdw.Flush();

                string jsonString = Encoding.UTF8.GetString(origStream.ToArray());

                if (isRequest)
                {
                    // The lookbehind requires the match to start just after an unescaped quote,
                    // and the lookahead requires a closing quote. So only a string value made up
                    // of the date pattern, plus optional word characters, is rewritten, not a date
                    // buried in longer text.
                    bool hasISODate = Regex.IsMatch(jsonString, @"(?<=(?<!\\)"")" + ISODateRegex + @"(?="")");
                    if (hasISODate)
                    {
                        // Here we will convert all ISODate strings that form a whole JSON string value to WCFDates
                        jsonString = Regex.Replace(jsonString, @"(?<=(?<!\\)"")" + ISODateRegex + @"(?="")", new MatchEvaluator(ProcessDateStrings));
                    }
                }

                origStream.Position = 0;
                // The message is rebuilt from the possibly rewritten text; for replies, this is
                // the same text that was written out.
                origStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));

                // Maximum quotas stop the reader's default limits from rejecting large bodies.
                XmlDictionaryReader xdr = JsonReaderWriterFactory.CreateJsonReader(origStream, XmlDictionaryReaderQuotas.Max);

                // The new message keeps the version, action, headers and properties. That includes
                // the body-format property, so later stages still see JSON.
                Message newMessage = Message.CreateMessage(message.Version, message.Headers.Action, xdr);
                newMessage.Headers.CopyHeadersFrom(message);
                newMessage.Properties.CopyProperties(message.Properties);
                // The caller's reference is replaced because WriteMessage has already consumed the
                // original message, which cannot be read twice.
                message = newMessage;

                return jsonString;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns Default when the message has no WebBodyFormatMessageProperty, so ChangeMessage
        /// leaves such messages alone.
        /// </summary>
        private WebContentFormat GetMessageContentFormat(Message message)
        {
            WebContentFormat format = WebContentFormat.Default;
            if (message.Properties.ContainsKey(WebBodyFormatMessageProperty.Name))
            {
                WebBodyFormatMessageProperty bodyFormat;
                bodyFormat = (WebBodyFormatMessageProperty)message.Properties[WebBodyFormatMessageProperty.Name];
                format = bodyFormat.Format;
            }
            return format;
        }

        /// <summary>
        /// Expects the body to be a "Binary" element holding base64 content, and decodes the bytes
        /// as UTF-8 text.
        /// </summary>
        private string ReadRawBody(ref Message message)
        {
            XmlDictionaryReader bodyReader = message.GetReaderAtBodyContents();
            bodyReader.ReadStartElement("Binary");
            byte[] bodyBytes = bodyReader.ReadContentAsBase64();
            string rawBody = Encoding.UTF8.GetString(bodyBytes);

            // Reading the body consumes the message, so an equivalent binary-encoded body is
            // written back for a replacement message.
            MemoryStream ms = new MemoryStream();
            XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(ms);
            writer.WriteStartElement("Binary");
            writer.WriteBase64(bodyBytes, 0, bodyBytes.Length);
            writer.WriteEndElement();
            writer.Flush();
            ms.Position = 0;
            XmlDictionaryReader reader = XmlDictionaryReader.CreateBinaryReader(ms, XmlDictionaryReaderQuotas.Max);

            // The replacement copies the properties but not the headers, and it is handed back to
            // the caller through ref.
            Message newMessage = Message.CreateMessage(reader, int.MaxValue, message.Version);
            newMessage.Properties.CopyProperties(message.Properties);
            message = newMessage;
            return rawBody;
        }


    }

}
