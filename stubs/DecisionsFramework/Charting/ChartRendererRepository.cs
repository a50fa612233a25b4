// Stand-in for the outside framework's plug-in interface and chart renderer registry: the server
// keeps the renderer registered for each chart type and hands it back by type.
using System.Collections.Generic;
using DecisionsFramework.Design.Report;

namespace DecisionsFramework.ServiceLayer
{
    /// <summary>A plug-in the server starts once when it loads the plug-in's assembly.</summary>
    public interface IInitializable
    {
        void Initialize();
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ContextRegistry
{
    public static class ChartRendererRepository
    {
        private static readonly Dictionary<ChartType, IChartRenderer> renderers = new Dictionary<ChartType, IChartRenderer>();

        public static void RegisterRenderer(ChartType type, IChartRenderer renderer)
        {
            lock (renderers)
                renderers[type] = renderer;
        }

        /// <summary>Returns null when no renderer is registered for the type.</summary>
        public static IChartRenderer GetRenderer(ChartType type)
        {
            lock (renderers)
                return renderers.TryGetValue(type, out var renderer) ? renderer : null;
        }
    }
}
