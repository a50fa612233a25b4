// Example host for the 001 chart renderer plug-in: it does what the server does. It starts the
// plug-in, takes the renderer back from ChartRendererRepository for each chart type, renders
// rows it builds, and writes the PNGs to the folder given on the command line. With --serve <url>
// it renders the charts the client's print/export calls post to it instead (ChartServer).
using System;
using System.IO;
using System.Linq;
using DecisionsFramework.Design.Flow.CoreSteps.StandardSteps;
using DecisionsFramework.Design.Page;
using DecisionsFramework.Design.Report;
using DecisionsFramework.ServiceLayer.Services.ContextRegistry;

namespace ChartRendererHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Serving needs exactly three arguments with "--serve" first; any other run needs
            // exactly one argument, the output folder.
            bool serve = args.Length == 3 && args[0] == "--serve";
            if (args.Length != 1 && !serve)
            {
                Console.Error.WriteLine("usage: ChartRendererHost.exe [--serve http://localhost:<port>/] <output folder>");
                return 1;
            }
            // The output folder is always the last argument: args[2] when serving, args[0]
            // otherwise.
            Directory.CreateDirectory(args[args.Length - 1]);

            // Runs before any renderer lookup and before serving, so each chart type the plug-in
            // supports can be found in ChartRendererRepository.
            new JaltaTec.ChartRenderer.ChartRenderer().Initialize();

            // One settings row is shared by every chart. When serving, it becomes the defaults
            // that ChartServer.Parse copies before it adds the query's settings. Its values have
            // the types ParseSetting produces: doubles, booleans and the two enums.
            var settings = new DynamicDataRow
            {
                { "LowValue", 20d }, { "NormalValue", 60d }, { "HighValue", 90d },
                { "HistoricalValueMode", HistoricalValueMode.Provide }, { "HistoricalValue", 50d },
                { "ReverseLowAndHighStyles", false }, { "LabelBehavior", CounterChartLabelBehavior.BottomWrap },
                { "LabelWidth", 120d }, { "PieIsDonut", false }
            };
            if (serve)
                return ChartServer.Serve(args[1], args[2], settings);
            string[] months = { "Jan", "Feb", "Mar", "Apr", "May" };
            string[] regions = { "North", "South", "West" };
            // This builds 3 regions × 5 months = 15 rows, grouped by series. The value is 10 +
            // (s·11 + i·13) % 40, which stays within 10–49. For example, South/Mar (s=1, i=2)
            // gives 10 + 37 = 47, and West/May (s=2, i=4) gives 10 + 74 % 40 = 44.
            var rows = (from s in Enumerable.Range(0, regions.Length)
                        from i in Enumerable.Range(0, months.Length)
                        select new DynamicDataRow
                        {
                            { "Series", regions[s] }, { "Label", months[i] },
                            { "Value", (decimal)(10 + (s * 11 + i * 13) % 40) }, { "ValueFormat", "{0:0}" }
                        }).ToArray();

            // Every chart type is tried. A type with no registered renderer is reported and
            // skipped.
            foreach (ChartType type in Enum.GetValues(typeof(ChartType)))
            {
                var renderer = ChartRendererRepository.GetRenderer(type);
                if (renderer == null)
                {
                    Console.WriteLine("{0}: no renderer registered", type);
                    continue;
                }

                bool counter = type == ChartType.CounterChart || type == ChartType.CounterChartWithLabel;
                bool pie = type == ChartType.Pie || type == ChartType.Doughnut;
                // Pie and counter charts take only the first five rows, which is the North series
                // from Jan to May. Counter charts show no legend.
                var data = new ChartOutputData
                {
                    OutputType = type,
                    Width = 480,
                    Height = 300,
                    ExtraSettings = settings,
                    ChartDataSource = pie || counter ? rows.Take(5).ToArray() : rows,
                    ChartLabelType = pie || counter ? ChartLabelType.Both : ChartLabelType.Label,
                    LegendPosition = counter ? ChartLegendPosition.None : ChartLegendPosition.East,
                    ElementsBorderColor = new DesignerColor { ColorName = "#404040" }
                };

                // n numbers the images of one type: the first is written as "<type>.png" and later
                // ones as "<type>_1.png", "<type>_2.png" and so on.
                int n = 0;
                foreach (var png in renderer.RenderChart(data))
                {
                    var file = Path.Combine(args[0], string.Format("{0}{1}.png", type, n == 0 ? "" : "_" + n));
                    File.WriteAllBytes(file, png);
                    Console.WriteLine("{0}: {1} ({2} bytes)", type, file, png.Length);
                    n++;
                }
            }
            return 0;
        }
    }
}
