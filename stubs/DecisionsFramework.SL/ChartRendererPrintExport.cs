// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the server side of the
// print/export calls for a chart. With no print/export implementation registered and a server address set
// (ServiceClientFactory.BaseUrl, from the "baseURL" host parameter), PrintExportServiceClient hands a chart
// export to the chart renderer at <BaseUrl>ChartRenderer/ (examples/ChartRendererHost --serve <BaseUrl>),
// which renders it with part 001 and stores the PNGs under the job id it answers. The charts of a container
// (a printed page) go to the same job: the first answers the id, the others name it. The job is done when
// the answers arrive, so its result is that id (the export folder the client links to). Other exports and
// calls have no server here and fail as before.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Text;
using DecisionsFramework.Design.Page.Layouts;
using DecisionsFramework.Design.Report;
using DecisionsFramework.SL;

namespace DecisionsFramework.SL
{
    public sealed partial class ServiceClientFactory
    {
        internal static bool IsRegistered<TContract>() where TContract : class
        {
            lock (services) return services.ContainsKey(typeof(TContract));
        }
    }
}

namespace DecisionsFramework.Design.Page
{
    internal sealed class ChartRendererPrintExport : RealProxy
    {
        internal static void RegisterWhenServerSet()
        {
            if (string.IsNullOrEmpty(ServiceClientFactory.BaseUrl) || ServiceClientFactory.IsRegistered<IPrintExportServiceContract>())
                return;
            ServiceClientFactory.RegisterService((IPrintExportServiceContract)new ChartRendererPrintExport().GetTransparentProxy());
        }

        private ChartRendererPrintExport() : base(typeof(IPrintExportServiceContract))
        {
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            try
            {
                object result;
                switch (call.MethodName)
                {
                    case "StartPDFExportJob":
                    case "StartHtmlExportJob":
                    case "StartExcelExportJob":
                        result = StartJob(call.GetArg(1) as ExportElement);
                        break;
                    case "IsJobCompleted":
                        result = !string.IsNullOrEmpty(call.GetArg(1) as string);
                        break;
                    case "GetJobResult":
                        result = call.GetArg(1);
                        break;
                    default:
                        throw NoServer(call.MethodName);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        private static Exception NoServer(string what)
        {
            return new EndpointNotFoundException(string.Format(
                "No server: only chart exports are rendered here ({0} at BaseUrl '{1}').", what, ServiceClientFactory.BaseUrl));
        }

        /// <summary>The request the renderer reads: type, size, label type and settings in the query, one data point a line.</summary>
        internal static string BuildRequest(ExportChartView chart, out string body)
        {
            ChartInfo info = chart.ChartInfo ?? new ChartInfo();
            var query = new StringBuilder("ChartRenderer/?type=").Append(info.ChartType)
                .Append("&width=").Append(chart.Width).Append("&height=").Append(chart.Height)
                .Append("&labels=").Append(info.ChartLabelType == ChartLabelType.LabelAndValue ? "Both" : info.ChartLabelType.ToString());
            var counter = info as CounterChartInfoBase;
            if (counter != null)
                query.AppendFormat(CultureInfo.InvariantCulture,
                    "&LowValue={0}&NormalValue={1}&HighValue={2}&HistoricalValueMode={3}&HistoricalValue={4}&ReverseLowAndHighStyles={5}",
                    counter.LowValue, counter.NormalValue, counter.HighValue, counter.UseHistoricalValue ? counter.HistoricalValueMode : HistoricalValueMode.None,
                    counter.HistoricalValue, counter.ReverseLowAndHighStyles);
            body = string.Join("\n", (chart.Items ?? new ChartDataItem[0]).Select(i => string.Join("\t",
                Uri.EscapeDataString(i.Series ?? ""), Uri.EscapeDataString(i.Label ?? ""),
                i.Value.ToString("R", CultureInfo.InvariantCulture), Uri.EscapeDataString(i.Format ?? ""))));
            return query.ToString();
        }

        private static string StartJob(ExportElement element)
        {
            var charts = Charts(element).ToArray();
            if (charts.Length == 0)
                throw NoServer(element == null ? "no export element" : element.GetType().Name);
            string jobId = null;
            foreach (ExportChartView chart in charts)
            {
                string body;
                string url = ServiceClientFactory.BaseUrl.TrimEnd('/') + "/" + BuildRequest(chart, out body);
                if (jobId != null)
                    url += "&job=" + Uri.EscapeDataString(jobId);
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    jobId = client.UploadString(url, body);
            }
            return jobId;
        }

        private static System.Collections.Generic.IEnumerable<ExportChartView> Charts(ExportElement element)
        {
            var container = element as ExportContainer;
            if (container != null)
                return (container.Children ?? new ExportElement[0]).SelectMany(Charts);
            var chart = element as ExportChartView;
            return chart == null ? Enumerable.Empty<ExportChartView>() : new[] { chart };
        }
    }
}
