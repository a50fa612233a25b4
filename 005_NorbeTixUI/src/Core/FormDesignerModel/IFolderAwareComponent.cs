using System.Linq;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// Interface for a component to receive notifications from the folder explorer
	/// </summary>
	public interface IFolderAwareComponent
	{
		/// <summary>
		/// Each handler receives the matching folder explorer message.
		/// </summary>
		void OnFolderDataChanged(FolderDataChangedMessage message);
		void OnFolderRemoved(FolderRemovedMessage message);
		void OnFolderAdded(FolderAddedMessage message);
		void OnFolderChanged(FolderChangedMessage message);
		void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message);
	}
}
