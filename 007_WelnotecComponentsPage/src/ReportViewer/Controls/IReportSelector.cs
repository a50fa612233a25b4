/*
 * Contract for a report picker control: it raises events when a report or snapshot is picked,
 * takes folder, default and visibility settings, and accepts calls to refresh the selection,
 * manage favorites and snapshots, or reset.
 */
using System;

namespace Welnotec.Components.Page.ReportViewer.Controls
{
    public interface IReportSelector
    {
        bool IsInitializable { get; }

        void Initialize();

        event EventHandler<ReportSelectedEventArgs> ReportSelected;
        event EventHandler<SnapshotSelectedEventArgs> SnapshotSelected;

        string FolderId { get; set; }
        string DefaultReportId { get; set; }
        string DefaultFolderId { get; set; }

        bool ShowDefaultReportList { get; set; }
        bool ShowFavorites { get; set; }
        bool ShowCurrentFolder { get; set; }
        bool ShowRootFolder { get; set; }
        /// <summary>
        /// These two are only readable here, unlike the settable Show flags above.
        /// </summary>
        bool ShowDefaultFolder { get; }
        bool ShowSnapshots { get; }

        ShowSnapshotMode ShowSnapshotsMode { get; set; }
        TimeSpan SnapshotTimespan { get; set; }

        /// <summary>
        /// Both bounds are nullable, so either end may be absent.
        /// </summary>
        DateTime? From { get; }
        DateTime? To { get; }

        string AllFoldersNodeLabel { get; set; }
        string SelectedReportId { get; set; }
        string SelectedReportName { get; set; }

        /// <summary>
        /// ReportType is a flags enum, so its values can be combined.
        /// </summary>
        ReportType ReportType { get; set; }

        bool ShowIcons { get; set; }

        void RefreshSelection(string reportId, string reportName, bool isSnapshot = false);
        void AddToFavorites(string reportId);
        void RemoveFromFavorites(string reportId);
        void AddSnapshot(string reportId, string shapshotName);
        void Reset();
    }
}
