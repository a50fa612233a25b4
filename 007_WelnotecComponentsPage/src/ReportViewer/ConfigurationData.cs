using System;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// What a report tree lists, taken from its report selector when the tree is built: the
    /// default report and folders, which groups to include (folder defaults, favorites,
    /// snapshots between From and To), the "all folders" node and the report kind.
    /// </summary>
    public class ConfigurationData
    {
        public string DefaultReportId { get; set; }
        public string DefaultFolderId { get; set; }
        public string CurrentFolderId { get; set; }
        public bool IncludeFolderDefaultReports { get; set; }
        public bool IncludeFavorites { get; set; }
        public bool IncludeSnapshots { get; set; }
        public bool ShowAllFolderNode { get; set; }
        public string AllFoldersNodeLabel { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public ReportType ReportType { get; set; }
        public bool ShowIcons { get; set; }
    }
}
