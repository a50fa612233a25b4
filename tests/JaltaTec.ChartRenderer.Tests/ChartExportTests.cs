/*
 * Drives a chart export end to end. The chart renderer plug-in is initialized, and the chart HTTP
 * server runs on a free loopback port in a background thread. The client's export service is then
 * pointed at that address. A pie chart exported as PDF must come back as a completed job whose
 * result folder holds a 320-pixel-wide chart.png. A Table chart sent through the HTML export must
 * raise a WebException.
 */
extern alias client;
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ChartRendererHost;
using DecisionsFramework.Design.Flow.CoreSteps.StandardSteps;
using Xunit;
using ClientReport = client::DecisionsFramework.Design.Report;
using ClientLayouts = client::DecisionsFramework.Design.Page.Layouts;

namespace JaltaTec.ChartRenderer.Tests
{
    public class ChartExportTests
    {
        /// <summary>Chart printing: the client's export of a chart part reaches the plug-in through the server's address and comes back as a job id.</summary>
        [Fact]
        public void ChartExport_IsRenderedByThePlugInUnderTheJobId()
        {
            new ChartRenderer().Initialize();
            // Binding port 0 lets the OS pick a free port; the probe is stopped at once so the
            // chart server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            HttpListener listener = ChartServer.Start(url);
            // A background thread does not keep the test process alive; rendered files go under
            // the fresh temp folder.
            new Thread(() => ChartServer.Run(listener, folder, new DynamicDataRow())) { IsBackground = true }.Start();
            client::DecisionsFramework.SL.ServiceClientFactory.BaseUrl = url;

            var view = new ClientLayouts.ExportChartView
            {
                ChartInfo = ClientReport.ChartInfo.BuildChartInfo(ClientReport.ChartType.Pie),
                Width = 320, Height = 200,
                Items = new[] { new ClientLayouts.ChartDataItem { Series = "S", Label = "a", Value = 3 }, new ClientLayouts.ChartDataItem { Series = "S", Label = "b", Value = 5 } }
            };
            var service = new client::DecisionsFramework.Design.Page.PrintExportServiceClient();
            string job = service.StartPDFExportJob(null, view, null, null);
            Assert.True(service.IsJobCompleted(null, job));
            // The job result names a sub-folder of the server's output folder, which holds the
            // rendered chart.png.
            using (var png = new Bitmap(Path.Combine(folder, service.GetJobResult(null, job), "chart.png")))
                Assert.Equal(320, png.Width);

            view.ChartInfo = ClientReport.ChartInfo.BuildChartInfo(ClientReport.ChartType.Table);
            Assert.Throws<WebException>(() => service.StartHtmlExportJob(null, view, null));
            listener.Stop();
        }
    }
}
