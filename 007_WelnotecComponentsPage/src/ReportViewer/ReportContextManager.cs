namespace Welnotec.Components.Page.ReportViewer
{
    using System.Linq;
    using DecisionsFramework.ServiceLayer.Services.ContextData;
    using DecisionsFramework.SL;

    /// <summary>
    /// Reads the report filter values that the page holds: values put into the page context's data
    /// (for example by RunReportSettingsFlow) are handed to the report context as runtime filter values.
    /// </summary>
    public static class ReportContextManager
    {
        public static DataPair[] GetFiltersFromContext(PageContext context)
        {
            if (context == null || context.Data == null)
                return new DataPair[0];

            return context.Data
                .Where(entry => !string.IsNullOrEmpty(entry.Key))
                .Select(entry => new DataPair { Name = entry.Key, OutputValue = entry.Value })
                .ToArray();
        }
    }
}
