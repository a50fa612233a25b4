// Stand-in for the outside framework's module description (DecisionsFramework.ServiceLayer.Services.Module.ModuleInfo),
// written as Module.xml.
using System;
using System.IO;
using System.Xml.Serialization;

namespace DecisionsFramework.ServiceLayer.Services.Module
{
    [Serializable]
    public class ModuleInfo
    {
        public string[] DependsOn { get; set; }
        public string Version { get; set; }
        public DateTime CompiledOnDate { get; set; }
        public string CompiledOnServer { get; set; }

        public static void Write(ModuleInfo info, string filePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ModuleInfo));
            using (Stream stream = File.Create(filePath))
                serializer.Serialize(stream, info);
        }
    }
}
