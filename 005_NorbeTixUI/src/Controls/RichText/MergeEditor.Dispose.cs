using System;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class MergeEditor : IDisposable
    {
        /// <summary>
        /// Stops listening to the text, drops a drag label still shown and lets go of the data tree.
        /// </summary>
        public void Dispose()
        {
            this.rich.rte.TextChanged -= OnRichTextChanged;
            RemoveDragThing();
            this.tvwData.RootModelNode = this.rich.DataModelRoot = ( rootDataNode = null );
        }
    }
}
