/*
 * Tree control whose Model exposes the root node as MergeEditorNodeModel, giving null for any
 * other root type.
 */
using NorbeTix.UI.Controls.RichText.Internal;
using NorbeTix.UI.Controls.Timber;
namespace Welnotec.Editors.Controls {
	public sealed class MergeFieldTree : SilverTree {
		public MergeFieldTree() {
		}

		internal MergeEditorNodeModel Model {
			get { return RootModelNode as MergeEditorNodeModel; }
			set { RootModelNode = value; }
		}
	}
}
