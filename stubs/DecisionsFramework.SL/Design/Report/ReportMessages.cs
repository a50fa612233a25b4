// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the report messages that
// arrive on the client notification buses (refresh by folder or keys, runtime filter changes, report
// definition changes). Data classes only; the conversion from a filter change event is plain copying.
using System;
using System.Linq;

namespace DecisionsFramework.Design.Report
{
    public class RefreshReportByFolderMessage
    {
        public string FolderId { get; set; }
    }

    public class RefreshReportByKeysMessage
    {
        public string[] Keys { get; set; }
    }

    public class RefreshReportByFolderAndKeysMessage
    {
        public string FolderId { get; set; }
        public string[] Keys { get; set; }
    }

    public class ReportDefinitionChangedMessage
    {
        public string ReportId { get; set; }
        public string ReportContextId { get; set; }
    }

    /// <summary>One filter value: the filter, the filter property and the new value.</summary>
    public class RuntimeFilterValueMessage
    {
        public string FilterName { get; set; }
        public string PropertyName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>Filter values changed by a part of the folder (FolderNotificationBus).</summary>
    public class ChangeReportValuesEvent
    {
        public string FolderId { get; set; }
        public Guid SourceId { get; set; }
        public RuntimeFilterValueMessage[] Values { get; set; }
    }

    /// <summary>Filter values changed for the reports of a folder (RefreshReportNotificationBus); SourceId is
    /// the component that sent it, Guid.Empty when it came from the designer.</summary>
    public class RuntimeFiltersChangedMessage
    {
        public string FolderId { get; set; }
        public Guid SourceId { get; set; }
        public RuntimeFilterValueMessage[] Messages { get; set; }

        public static RuntimeFiltersChangedMessage FromChangeReportValuesEvent(ChangeReportValuesEvent e)
        {
            if (e == null)
                return null;
            return new RuntimeFiltersChangedMessage
            {
                FolderId = e.FolderId,
                SourceId = e.SourceId,
                Messages = (e.Values ?? new RuntimeFilterValueMessage[0]).ToArray()
            };
        }
    }
}
