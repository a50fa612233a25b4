/*
 * Pairs a service contract interface with the service name used for it; two instances are equal
 * when their interface types match, whatever their names.
 */
using System;
using System.ServiceModel;

namespace ZenreLia.ServicesClients.Generators
{
    public class ContractType
    {
        public Type InterfaceType { get; set; }
        public string ServiceName { get; set; }

        public ContractType(Type interfaceType, string serviceName)
        {
            this.InterfaceType = interfaceType;
            this.ServiceName = serviceName;
        }

        public override bool Equals(object obj)
        {
            return (obj is ContractType) && ((ContractType)obj).InterfaceType == this.InterfaceType;
        }
    }
}
