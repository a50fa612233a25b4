using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Controls
{
	/// <summary>
	/// This can be used to create a folder as a child of other folder in the picker. This can be used to control
	/// actual folders or create new artifical folders that do not have any counterparts in the system.
	/// </summary>
	public class PickerFolder
    {
        /// <summary>
        /// A fake folder is an artificial node with no system counterpart. Folder stays null for
        /// it.
        /// </summary>
        public PickerFolder(string id, string displayName, bool isFake = false, bool isExpanded = false)
        {
            Id = id;
            DisplayName = displayName;
            IsFake = isFake;
            IsExpanded = isExpanded;
        }

        /// <summary>
        /// Id and name come from the system folder. Any non-null displayName, even an empty one,
        /// replaces the folder's name.
        /// </summary>
        public PickerFolder(FolderForTree folder, string displayName = null, bool isExpanded = false)
            : this(folder.FolderID, folder.FolderName, false, isExpanded)
        {
            IsFake = false;
            Folder = folder;
            if (displayName != null)
                DisplayName = displayName;
        }

        public string Id { get; private set; }
        public string DisplayName { get; set; }
        public FolderForTree Folder { get; private set; }
        public bool IsFake { get; private set; }
        public bool IsExpanded { get; set; }
        /// <summary>
        /// Neither constructor sets Order, so it stays 0 unless assigned.
        /// </summary>
        public int Order { get; set; }
    }
}
