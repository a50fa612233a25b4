// Stand-in for the outside framework's service type helpers (DecisionsFramework.Utilities.ServiceTypeUtility).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Description;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.Utilities
{
    public static class ServiceTypeUtility
    {
        public const string FrameworkFaultAction = "http://tempuri.org/FrameworkFaultAction";

        /// <summary>The concrete classes of the assembly that carry [AutoRegisterService].</summary>
        public static Type[] FindAllServiceTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract
                && t.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false).Length > 0).ToArray();
        }

        /// <summary>
        /// Builds the contract description of each contract interface. With importFromWsdl the
        /// contract is exported to WSDL and imported back, which gives the form a client generator
        /// expects; with addFrameworkFaults every operation declares the FrameworkFault fault first.
        /// Work runs on up to maxDegreeOfParallelism threads (one when null).
        /// </summary>
        public static Tuple<Type, ContractDescription>[] GetContracts(Type[] contractTypes, bool importFromWsdl, bool addFrameworkFaults, int? maxDegreeOfParallelism)
        {
            return contractTypes
                .AsParallel().AsOrdered()
                .WithDegreeOfParallelism(Math.Max(1, maxDegreeOfParallelism ?? 1))
                .Select(t => Tuple.Create(t, GetContract(t, importFromWsdl, addFrameworkFaults)))
                .ToArray();
        }

        private static ContractDescription GetContract(Type contractType, bool importFromWsdl, bool addFrameworkFaults)
        {
            ContractDescription contract = ContractDescription.GetContract(contractType);
            if (addFrameworkFaults)
                AddFrameworkFaultContracts(contract);
            if (!importFromWsdl)
                return contract;

            WsdlExporter exporter = new WsdlExporter();
            exporter.ExportContract(contract);
            WsdlImporter importer = new WsdlImporter(exporter.GetGeneratedMetadata());
            var imported = importer.ImportAllContracts();
            if (imported.Count == 0)
                throw new Exception("no contract was imported from the wsdl of " + contractType.FullName);
            return imported[0];
        }

        /// <summary>Declares a FrameworkFault fault on every operation of the contract that lacks it.</summary>
        public static void AddFrameworkFaultContracts(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                if (operation.IsOneWay || operation.Faults.Any(f => f.DetailType == typeof(FrameworkFault)))
                    continue;
                FaultDescription fault = new FaultDescription(FrameworkFaultAction);
                fault.DetailType = typeof(FrameworkFault);
                fault.Name = typeof(FrameworkFault).Name;
                fault.Namespace = "http://schemas.datacontract.org/2004/07/DecisionsFramework";
                operation.Faults.Add(fault);
            }
        }
    }
}
