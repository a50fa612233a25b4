/*
 * Lists eight image kinds for timeline entries: states, comments, documents and state changes.
 */
namespace Welnotec.Components.Page.Activity
{
    public enum FolderTimelineImageType
    {
        Current, Late, Pending, Completed, Info, Comment, Document, StateChange
    }
}
