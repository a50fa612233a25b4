/*
 * Holds the description of one hosted service: its name, its implementation and interface type
 * names, its URL and its HTTP endpoint definition. GetContractDescription turns the interface name
 * into a WCF ContractDescription in four steps: it resolves the type, exports it to WSDL, imports
 * that WSDL back, and caches the result on the object. Later calls reuse the cache and skip the
 * round trip.
 */
using System;
using System.Linq;
using System.ServiceModel.Description;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Data;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Collections.ObjectModel;

namespace ZenreLia
{
    [Serializable]
    public class ServiceInfo
    {
        private string _serviceName;
        private string _serviceImplementationName;
        private string _serviceInterfaceName;
        private string _serviceUrl;
        private BasicHTTPEndPointDefinition _bindingDefinition;
        /// <summary>
        /// GetContractDescription fills this on its first call and nothing resets it, so changing
        /// ServiceInterfaceName afterwards does not change the contract returned.
        /// </summary>
        private ContractDescription _contract = null;

        #region Properties
        public string ServiceName
        {
            get { return _serviceName; }
            set { _serviceName = value; }
        }

        public string ServiceImplementationName
        {
            get { return _serviceImplementationName; }
            set { _serviceImplementationName = value; }
        }

        public string ServiceInterfaceName
        {
            get { return _serviceInterfaceName; }
            set { _serviceInterfaceName = value; }
        }

        public string ServiceUrl
        {
            get { return _serviceUrl; }
            set { _serviceUrl = value; }
        }

        public BasicHTTPEndPointDefinition BindingDefinition
        {
            get { return _bindingDefinition; }
            set { _bindingDefinition = value; }
        }

        #endregion
        public ContractDescription GetContractDescription()
        {
            if (_contract == null)
            {
                Type serviceInterfaceType = TypeUtilities.FindTypeByFullName(this.ServiceInterfaceName, true);

                // A name that resolves to no type throws here, before any WSDL work, and the
                // exception message includes the name.
                if (serviceInterfaceType == null)
                {
                    throw new Exception("service interface type " + this.ServiceInterfaceName + " was not found");
                }

                MetadataSet metaDataset = null;
                try
                {
                    // GetContract throws for a type that is not a valid service contract; that
                    // failure and any export failure are rethrown wrapped, with the interface name
                    // in the message.
                    ContractDescription cd = ContractDescription.GetContract(serviceInterfaceType);
                    WsdlExporter wsdlExporter = new WsdlExporter();
                    wsdlExporter.ExportContract(cd);
                    metaDataset = wsdlExporter.GetGeneratedMetadata(); ;
                }
                catch (Exception err)
                {
                    throw new Exception("error generating wsdl from contract type " + this.ServiceInterfaceName, err);
                }

                try
                {
                    WsdlImporter importer = new WsdlImporter(metaDataset);
                    // The importer rebuilds contract descriptions from the WSDL alone, so the
                    // cached result describes the contract as exposed in metadata rather than the
                    // CLR interface itself; only the first imported contract is kept.
                    Collection<ContractDescription> contracts = importer.ImportAllContracts();
                    if (contracts.Count == 0)
                    {
                        // This throw sits inside the try block, so it reaches the caller wrapped
                        // by the catch below rather than as-is.
                        throw new Exception("no contract was imported from wsdl");
                    }

                    _contract = contracts[0];
                }
                catch (Exception err)
                {
                    throw new Exception("error generating contract wsdl. Contract : " + this.ServiceInterfaceName, err);
                }
            }

            return _contract;

        }

        #region ctor
        /// <summary>
        /// Default ctor
        /// </summary>
        public ServiceInfo()
        {
        }

        /// <summary>
        /// ctor with all properties set
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="serviceImplementationName"></param>
        /// <param name="serviceInterfaceName"></param>
        /// <param name="bindingDefinition"></param>
        /// <param name="serviceUrl"></param>
        public ServiceInfo(
            string serviceName,
            string serviceImplementationName,
            string serviceInterfaceName,
            BasicHTTPEndPointDefinition bindingDefinition,
            string serviceUrl)
        {
            // Parameters arrive in the order name, implementation, interface, binding, URL.
            // GetContractDescription resolves only the interface name, so passing the two type
            // names in swapped order feeds it the implementation name instead.
            _serviceName = serviceName;
            _serviceInterfaceName = serviceInterfaceName;
            _serviceImplementationName = serviceImplementationName;
            _bindingDefinition = bindingDefinition;
            _serviceUrl = serviceUrl;
        }
        #endregion
    }
}
