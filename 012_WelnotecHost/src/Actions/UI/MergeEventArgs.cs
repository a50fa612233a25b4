/*
 * Carries three context ids from a merge: the kept object, the deleted object and the merged
 * result. MergeEditorControl passes them to its SaveMergeEditorClick delegate.
 */
using System;
namespace Welnotec.Host.Actions.UI
{
    public class MergeEventArgs : System.EventArgs
    {
        public MergeEventArgs(string contextIdOfObjectToKeep, string contextIdOfObjectToDelete, string contextIdOfResultingObject)
        {
            this.ContextIdOfObjectToKeep = contextIdOfObjectToKeep;
            this.ContextIdOfObjectToDelete = contextIdOfObjectToDelete;
            this.ContextIdOfResultingObject = contextIdOfResultingObject;
        }
        public string ContextIdOfObjectToKeep { get; set; }
        public string ContextIdOfObjectToDelete { get; set; }
        public string ContextIdOfResultingObject { get; set; }

    }
}
