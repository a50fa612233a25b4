// Stand-in for the outside framework's service endpoint definitions (DecisionsFramework.ServiceLayer.Services.ServiceManagement):
// each builds a real WCF binding and address. The host name is a setting (default "localhost").
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DecisionsFramework.ServiceLayer.Services.ServiceManagement
{
    public enum BindingType
    {
        BasicHTTP,
        BasicHTTPS,
        NamedPipe,
        NetTcp,
        WSHttp,
        WSHttps
    }

    public abstract class EndPointDefinition
    {
        public string HostName { get; set; } = "localhost";
        public int Port { get; set; }
        /// <summary>Path before the service name, e.g. "decisions/services".</summary>
        public string BasePath { get; set; } = "";
        public long MaxReceivedMessageSize { get; set; } = int.MaxValue;

        protected abstract string Scheme { get; }
        public abstract Binding GetBinding();
        /// <summary>Takes the settings of an existing binding of the matching kind.</summary>
        public abstract void SetBinding(Binding binding);

        /// <summary>scheme://host[:port]/basePath/serviceName</summary>
        public virtual string GetUrl(string serviceName)
        {
            UriBuilder builder = new UriBuilder(Scheme, HostName);
            if (Port > 0)
                builder.Port = Port;
            string path = string.IsNullOrEmpty(BasePath) ? serviceName : BasePath.Trim('/') + "/" + serviceName;
            builder.Path = path;
            return builder.Uri.AbsoluteUri;
        }
    }

    public class BasicHTTPEndPointDefinition : EndPointDefinition
    {
        public bool UseHttps { get; set; }
        protected override string Scheme { get { return UseHttps ? "https" : "http"; } }

        public override Binding GetBinding()
        {
            BasicHttpBinding binding = new BasicHttpBinding(UseHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            return binding;
        }

        public override void SetBinding(Binding binding)
        {
            BasicHttpBinding basic = (BasicHttpBinding)binding;
            UseHttps = basic.Security.Mode == BasicHttpSecurityMode.Transport;
            MaxReceivedMessageSize = basic.MaxReceivedMessageSize;
        }
    }

    public class WSHTTPEndPointDefinition : EndPointDefinition
    {
        public bool UseHttps { get; set; }
        protected override string Scheme { get { return UseHttps ? "https" : "http"; } }

        public override Binding GetBinding()
        {
            WSHttpBinding binding = new WSHttpBinding(UseHttps ? SecurityMode.Transport : SecurityMode.None);
            binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            return binding;
        }

        public override void SetBinding(Binding binding)
        {
            WSHttpBinding ws = (WSHttpBinding)binding;
            UseHttps = ws.Security.Mode == SecurityMode.Transport;
            MaxReceivedMessageSize = ws.MaxReceivedMessageSize;
        }
    }

    public class NetTcpEndPointDefinition : EndPointDefinition
    {
        protected override string Scheme { get { return "net.tcp"; } }

        public override Binding GetBinding()
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            return binding;
        }

        public override void SetBinding(Binding binding)
        {
            MaxReceivedMessageSize = ((NetTcpBinding)binding).MaxReceivedMessageSize;
        }
    }

    public class NetNamedEndPointDefinition : EndPointDefinition
    {
        protected override string Scheme { get { return "net.pipe"; } }

        public override Binding GetBinding()
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            return binding;
        }

        public override void SetBinding(Binding binding)
        {
            MaxReceivedMessageSize = ((NetNamedPipeBinding)binding).MaxReceivedMessageSize;
        }
    }

    /// <summary>A REST endpoint exchanging JSON.</summary>
    public class WebHTTPBindingEndPointDefinition : EndPointDefinition
    {
        protected override string Scheme { get { return "http"; } }

        public override Binding GetBinding()
        {
            WebHttpBinding binding = new WebHttpBinding(WebHttpSecurityMode.None);
            binding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            return binding;
        }

        public override void SetBinding(Binding binding)
        {
            MaxReceivedMessageSize = ((WebHttpBinding)binding).MaxReceivedMessageSize;
        }
    }

    /// <summary>A REST endpoint exchanging XML.</summary>
    public class XMLWebHttpEntpointDefinition : WebHTTPBindingEndPointDefinition
    {
    }
}
