/*
 * Wraps each serializer that the data-contract base creates in an InterceptorSerializer, along
 * with a flag for date translation. The flag comes from a time-zone translation setting that is
 * read once and cached in static fields. It is forced off when the last member recorded by the AOP
 * layer carries DoNotTranslateDateAttribute. Both CreateSerializer overloads take the same three
 * steps: build the base serializer, check the setting, then wrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using DecisionsFramework.ServiceLayer;

namespace ZenreLia.Utilities
{
    public class DateConversionSerializer : DataContractSerializerOperationBehavior, IOperationBehavior
    {
        // A formatter already set (WebHttpBehavior's on a REST endpoint) is kept, as .NET's base
        // does; Mono's base replaces it with its SOAP formatter.
        void IOperationBehavior.ApplyDispatchBehavior(OperationDescription operation, DispatchOperation dispatch)
        {
            // Finds the base class's explicit implementation through its interface map and invokes
            // it by reflection, since this class re-implements the interface. EndsWith is needed
            // because an explicit implementation has an interface-qualified name.
            if (dispatch.Formatter == null)
                typeof(DataContractSerializerOperationBehavior).GetInterfaceMap(typeof(IOperationBehavior)).TargetMethods
                    .First(m => m.Name.EndsWith("ApplyDispatchBehavior")).Invoke(this, new object[] { operation, dispatch });
        }

        public DateConversionSerializer(OperationDescription operation) : base(operation)
        {
            
        }

        public DateConversionSerializer(OperationDescription operation, System.ServiceModel.DataContractFormatAttribute dataContractFormatAttribute)
            : base(operation, dataContractFormatAttribute)
        {
        }

        public override System.Runtime.Serialization.XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            System.Runtime.Serialization.XmlObjectSerializer ser = base.CreateSerializer(type, name, ns, knownTypes);
            CheckSetting();
            return this.BuildSerializer(ser);
        }

        private System.Runtime.Serialization.XmlObjectSerializer BuildSerializer(System.Runtime.Serialization.XmlObjectSerializer ser)
        {
            // With no member recorded by the AOP layer, the cached setting alone decides.
            if (DecisionsFramework.Utilities.AOP.AOPGlobal.LastMemberInfo != null)
            {
                var attributes = DecisionsFramework.Utilities.AOP.AOPGlobal.LastMemberInfo.MethodInfo.GetCustomAttributes(typeof(DecisionsFramework.Utilities.AOP.Impl.DoNotTranslateDateAttribute), true);

                if (attributes != null && attributes.Length > 0)
                    return new InterceptorSerializer(ser, false);
            }
            return new InterceptorSerializer(ser, UseTranslation);
        }

        /// <summary>
        /// Only CheckSetting writes these. After the first read, later changes to the setting are
        /// ignored for the life of the process.
        /// </summary>
        static bool CheckedSetting = false;
        static bool UseTranslation = false; 

        private void CheckSetting()
        {
            if (!CheckedSetting)
            {
                UseTranslation = Settings.GetSettings().UseTimeZoneTranslation;
                CheckedSetting = true;
            }
        }


        public override System.Runtime.Serialization.XmlObjectSerializer CreateSerializer(Type type, System.Xml.XmlDictionaryString name, System.Xml.XmlDictionaryString ns, IList<Type> knownTypes)
        {
            System.Runtime.Serialization.XmlObjectSerializer ser = base.CreateSerializer(type, name, ns, knownTypes);
            CheckSetting();
            return this.BuildSerializer(ser);
        }
    }
}
