/*
 * Tree node for a folder with a required label, an expanded state fixed when the node is built,
 * and a note that can be set.
 */
using System;
using NorbeTix.UI.Tree;

namespace Welnotec.Controls
{
    public class BaseFolderNodeModel<T> : SilverNodeModelBase<T>, ISilverNodeExpandedModel, ISilverNodeWithNoteModel
        where T : ISilverTreeModel
    {
        private bool expandMe;

        public BaseFolderNodeModel(string label, T children, bool expand = false)
            : base(children)
        {
            // A blank or whitespace-only label is rejected.
            if (String.IsNullOrWhiteSpace(label)) throw new ArgumentNullException("label");

            this.Label = label;
            this.expandMe = expand;
        }

        public bool IsExpanded
        {
            get { return expandMe; }
        }

        public String Note { get; set; }
    }
}
