/*
 * Chooses how a report is saved: overwrite it, share a copy, or keep a personal copy.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    public enum SaveReportMode
    {
        OverrideCurrentReport,
        SaveAsInSharedFolder,
        SaveAsMyCopy
    }
}
