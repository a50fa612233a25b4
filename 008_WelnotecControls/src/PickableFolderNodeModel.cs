using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services.Folder;

using NorbeTix.UI.Tree;

namespace Welnotec.Controls
{
	/// <summary>
	/// This node model is used for nodes that can have children and can also be picked
	/// </summary>
	public class PickableFolderNodeModel : BasePickableEntityNodeModel<ISilverTreeModel>, ISilverNodeWithNoteModel, ISilverNodeExpandedModel
    {
        /// <summary>
        /// Children come from a FolderTreeModel for the entity's own id, so the node can both be
        /// picked and be expanded. The entity header must not be null.
        /// </summary>
        public PickableFolderNodeModel(EntityHeaderData entityHeader, string folderName, EntityPickerDataLoader data, bool expand = false, bool isFavorite = false)
            : base(new FolderTreeModel(entityHeader.Id, data), entityHeader, folderName, isFavorite)
        {
            this.IsExpanded = expand;
        }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// The note stays null unless a caller sets it.
        /// </summary>
        public string Note { get; set; }
    }
}
