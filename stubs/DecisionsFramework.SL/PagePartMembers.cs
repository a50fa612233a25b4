// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): single members of existing
// framework classes that the page parts of part 007 read (called members only).
using System;
using System.Windows;

namespace DecisionsFramework
{
    public partial class Log
    {
        public void LogDebug(string message)
        {
            Write(LogSeverity.Debug, null, message, null);
        }

        public void LogError(string message)
        {
            Write(LogSeverity.Error, null, message, null);
        }

        public void LogError(Exception ex)
        {
            Write(LogSeverity.Error, ex, ex == null ? null : ex.Message, null);
        }
    }

    public static partial class StringUtils
    {
        /// <summary>The part of an HTML document between its body tags; text without a body tag is returned as it is.</summary>
        public static string GetBodyInnerHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            int open = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
            if (open < 0)
                return html;
            int start = html.IndexOf('>', open);
            if (start < 0)
                return html;
            start++;
            int end = html.IndexOf("</body", start, StringComparison.OrdinalIgnoreCase);
            return end < 0 ? html.Substring(start) : html.Substring(start, end - start);
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Utilities
{
    public abstract partial class AbstractUserContext
    {
        /// <summary>The user works in the studio portal (not the end-user portal).</summary>
        public bool StudioPortal { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    public partial class Account
    {
        public string AccountID { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.ServiceCatalog
{
    public partial class ServiceCatalogItem
    {
        public string EntityName { get; set; }
    }
}

namespace DecisionsFramework.Design.Report
{
    /// <summary>Settings of a gauge chart (a counter shown as a dial).</summary>
    public partial class GaugeChartInfo : CounterChartInfoBase
    {
    }
}

namespace DecisionsFramework.Design.Report.Service.Comunication
{
    public partial class ReportColumnInfo
    {
        /// <summary>The column's values are rich text (XAML), not plain text.</summary>
        public bool IsRichText { get; set; }
    }
}

namespace DecisionsFramework.Design.Report.Matrix
{
    public partial class DataDimension
    {
        public string DimensionId { get; set; }
    }

    public partial class Output
    {
        /// <summary>The row dimensions the user hid.</summary>
        public DataDimension[] HiddenRows { get; set; }
        /// <summary>The column dimensions the user hid.</summary>
        public DataDimension[] HiddenColumns { get; set; }
    }

    /// <summary>An entity behind an intersection, whose actions the intersection's menu offers.</summary>
    public class IntersectionActionData
    {
        public string EntityTypeName { get; set; }
        public string EntityID { get; set; }
    }

    public partial class IntersectionDisplayData
    {
        public IntersectionActionData[] Actions { get; set; }
    }
}

namespace DecisionsFramework
{
    public partial class ValidationIssue
    {
        /// <summary>An empty issue, filled through its properties.</summary>
        public ValidationIssue()
            : this(null, null)
        {
        }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial class FlowExecutionServiceClient
    {
        /// <summary>Starts a flow in no particular folder or page.</summary>
        public FlowExecutionStateInstruction StartFlow(DecisionsFramework.ServiceLayer.Utilities.AbstractUserContext userContext, string flowId)
        {
            return StartFlow(userContext, flowId, null, null);
        }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Image
{
    public partial class ImageDocument
    {
        public string FolderId { get; set; }
    }
}

namespace DecisionsFramework.ServiceLayer.Services.Portal
{
    public partial class PortalSettings
    {
        /// <summary>The portal's slogan (the search part is named after it).</summary>
        public string SloganText { get; set; }
    }
}

namespace DecisionsFramework.SL
{
    public static partial class SilverDispatcher
    {
        public static void BeginInvoke<T1, T2, T3>(DependencyObject owner, Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) { BeginInvoke(owner, () => action(arg1, arg2, arg3)); }
    }

    public static class ThreadPoolExtenders
    {
        /// <summary>Starts the work with no completion callback.</summary>
        public static void RunAsync(this IThreadPool pool, Action work)
        {
            pool.RunAsync(work, null);
        }
    }
}
