// Example host for the 001 chart renderer plug-in, serving mode: it stands where the server's print/export
// service renders a chart part as an image. The client's print/export service client (stand-in in
// stubs/DecisionsFramework.SL) posts a chart to <prefix>ChartRenderer/ (prefix = the client's baseURL, a
// setting that points at this machine): chart type, size, label type and settings in the query, one line per
// data point in the body ("series<TAB>label<TAB>value<TAB>format", each field URL-escaped). The host renders
// it through ChartRendererRepository, stores the PNGs in <output folder>/<job id>/ and answers the job id; a
// request that names a job ("job=<id>", the further charts of a printed page) adds its PNGs to that job.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DecisionsFramework.Design.Flow.CoreSteps.StandardSteps;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Report;
using DecisionsFramework.ServiceLayer.Services.ContextRegistry;

namespace ChartRendererHost
{
    public static class ChartServer
    {
        public static int Serve(string prefix, string outputFolder, DynamicDataRow defaults)
        {
            HttpListener listener = Start(prefix);
            Console.WriteLine("serving charts at {0}ChartRenderer/, writing to {1}", listener.Prefixes.First(), outputFolder);
            Run(listener, outputFolder, defaults);
            return 0;
        }

        public static HttpListener Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            listener.Start();
            return listener;
        }

        /// <summary>Answers the chart requests until the listener stops.</summary>
        public static void Run(HttpListener listener, string outputFolder, DynamicDataRow defaults)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                string reply;
                try
                {
                    reply = Render(context.Request, outputFolder, defaults);
                }
                catch (Exception ex)
                {
                    status = ex is ArgumentException ? 400 : 500;
                    reply = ex.Message;
                }
                if (reply == null)
                {
                    status = 404;
                    reply = "no renderer for chart type " + context.Request.QueryString["type"];
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                Console.WriteLine("{0} {1}: {2}", status, context.Request.Url.PathAndQuery, reply);
            }
        }

        /// <summary>The job id of the stored PNGs; null when no renderer is registered for the type.</summary>
        internal static string Render(HttpListenerRequest request, string outputFolder, DynamicDataRow defaults)
        {
            if (!request.Url.AbsolutePath.TrimEnd('/').EndsWith("/ChartRenderer", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("unknown path " + request.Url.AbsolutePath);
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            ChartOutputData data = Parse(request.QueryString, body, defaults);
            var renderer = ChartRendererRepository.GetRenderer(data.OutputType);
            if (renderer == null)
                return null;

            var images = (renderer.RenderChart(data) ?? Enumerable.Empty<byte[]>()).ToList();
            // A later chart of the same print names its job and is stored after the earlier ones.
            Guid job;
            string jobId = Guid.TryParse(request.QueryString["job"], out job) ? job.ToString("N") : Guid.NewGuid().ToString("N");
            string folder = Path.Combine(outputFolder, jobId);
            Directory.CreateDirectory(folder);
            int first = Directory.GetFiles(folder, "chart*.png").Length;
            for (int n = first; n < first + images.Count; n++)
                File.WriteAllBytes(Path.Combine(folder, n == 0 ? "chart.png" : "chart_" + n + ".png"), images[n - first]);
            return jobId;
        }

        internal static ChartOutputData Parse(System.Collections.Specialized.NameValueCollection query, string body, DynamicDataRow defaults)
        {
            ChartType type;
            if (!Enum.TryParse(ServerTypeName(query["type"]), out type))
                throw new ArgumentException("unknown chart type " + query["type"]);
            ChartLabelType labels;
            Enum.TryParse(query["labels"], out labels);

            var settings = new DynamicDataRow();
            foreach (var pair in defaults)
                settings.Add(pair.Key, pair.Value);
            foreach (string key in query.AllKeys.Where(k => k != null && k != "type" && k != "labels" && k != "width" && k != "height" && k != "job"))
                settings.Add(key, ParseSetting(key, query[key]));

            var rows = body.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.TrimEnd('\r').Split('\t').Select(Uri.UnescapeDataString).ToArray())
                .Select(f =>
                {
                    // A bare .NET format ("N2") becomes a composite one; no format shows the plain value.
                    string format = f.Length > 3 && f[3].Length > 0 ? f[3] : null;
                    return new DynamicDataRow
                    {
                        { "Series", f[0] }, { "Label", f[1] },
                        { "Value", decimal.Parse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture) },
                        { "ValueFormat", format == null ? "{0}" : format.Contains("{") ? format : "{0:" + format + "}" }
                    };
                }).ToArray();

            return new ChartOutputData
            {
                OutputType = type,
                Width = int.Parse(query["width"], CultureInfo.InvariantCulture),
                Height = int.Parse(query["height"], CultureInfo.InvariantCulture),
                ExtraSettings = settings,
                ChartDataSource = rows,
                ChartLabelType = labels,
                LegendPosition = type == ChartType.CounterChart || type == ChartType.CounterChartWithLabel ? ChartLegendPosition.None : ChartLegendPosition.East,
                ElementsBorderColor = new DesignerColor { ColorName = "#404040" }
            };
        }

        /// <summary>
        /// The client's chart type names that the server names otherwise: bars run across (columns are
        /// their own type), and a counters chart is one labelled tile per value.
        /// </summary>
        private static string ServerTypeName(string clientType)
        {
            switch (clientType)
            {
                case "BarChart":
                case "SimpleBarChart": return "BarChartHorizontal";
                case "StackedBarChart": return "BarChartHorizontalStacked";
                case "CountersChart": return "CounterChartWithLabel";
                default: return clientType;
            }
        }

        /// <summary>Settings keep the types the renderer reads them as: enums by name, then booleans, then numbers.</summary>
        private static object ParseSetting(string key, string text)
        {
            if (key == "HistoricalValueMode")
                return (HistoricalValueMode)Enum.Parse(typeof(HistoricalValueMode), text);
            if (key == "LabelBehavior")
                return (CounterChartLabelBehavior)Enum.Parse(typeof(CounterChartLabelBehavior), text);
            bool boolean;
            if (bool.TryParse(text, out boolean))
                return boolean;
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            return text;
        }
    }
}
