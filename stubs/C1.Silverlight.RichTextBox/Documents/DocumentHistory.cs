// Stands in for ComponentOne's C1.Silverlight.RichTextBox.Documents undo history (DocumentHistory, DocumentHistoryGroup).
// It only counts the open groups, so edits made inside a group can be told apart.
using System;

namespace C1.Silverlight.RichTextBox.Documents
{
    public class DocumentHistory
    {
        public int OpenGroups { get; internal set; }
    }

    public class DocumentHistoryGroup : IDisposable
    {
        private DocumentHistory history;

        public DocumentHistoryGroup(DocumentHistory history)
        {
            this.history = history;
            if (history != null)
                history.OpenGroups++;
        }

        public void Dispose()
        {
            if (history != null)
                history.OpenGroups--;
            history = null;
        }
    }
}
