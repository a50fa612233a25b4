using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Controls.General.Browser
{
	/// <summary>
	/// This class represents folder node.
	/// </summary>
	public class FolderNode : SilverNodeModelBase<FolderModel>
	{
		/// <summary>
		/// Not set by any constructor; stays null until a caller assigns FullPath.
		/// </summary>
		private string fullPath;
		/// <summary>
		/// Also left null by every constructor, so icon lookup must cope with a missing value.
		/// </summary>
		private string folderBehaviourType;
		/// <summary>
		/// This constructor is to create new FolderNode.
		/// </summary>
		/// <param name="folderID">ID of the folder.</param>
		/// <param name="label">Name of the Node.</param>
		/// <param name="elementTypes">Is array of the possible types of ElementNodes that will be included in node. If this node isn't end node it doesn't matter what is included in this array. Array can be null when expandin shall include all types.</param>
		/// <param name="isInitializeNode">If true then this node is temporary and this node's purpose is to cause expand animation.</param>
		/// <param name="sessionID">Session ID for query, can be null.</param>
		public FolderNode(string folderID, string label, ElementType[] elementTypes, bool isInitializeNode, string sessionID)
			: base(new FolderModel(folderID, label, elementTypes, isInitializeNode, sessionID))
		{
			// Label is set on the node as well as passed to FolderModel, so the tree shows the
			// name before anything is loaded.
			Label = label;
		}

		/// <summary>
		/// This constructor is to create new FolderNode.
		/// </summary>
		/// <param name="folderID">ID of the folder.</param>
		/// <param name="label">Name of the Node.</param>
		/// <param name="elementTypes">Is array of the possible types of ElementNodes that will be included in node. If this node isn't end node it doesn't matter what is included in this array. Array can be null when expandin shall include all types.</param>
		/// <param name="isInitializeNode">If true then this node is temporary and this node's purpose is to cause expand animation.</param>
		public FolderNode(string folderID, string label, ElementType[] elementTypes, bool isInitializeNode)
			: base(new FolderModel(folderID, label, elementTypes, isInitializeNode))
		{
			// Same as the session overload but without a session id, so FolderModel gets no
			// session for its query.
			Label = label;
		}

		/// <summary>
		/// This constructor is to create new FolderNode.
		/// </summary>
		/// <param name="folder">Folder the node represents.</param>
		/// <param name="label">Name of the Node.</param>
		/// <param name="elementTypes">Is array of the possible types of ElementNodes that will be included in node. If this node isn't end node it doesn't matter what is included in this array. Array can be null when expandin shall include all types.</param>
		/// <param name="isInitializeNode">If true then this node is temporary and this node's purpose is to cause expand animation.</param>
		public FolderNode(SystemFolder folder, string label, ElementType[] elementTypes, bool isInitializeNode)
			: base(new FolderModel(folder, label, elementTypes, isInitializeNode))
		{
			// Here the model is built from a SystemFolder object rather than a folder id string.
			Label = label;
		}

		/// <summary>
		/// This constructor is to create new FolderNode where allConfigurations parameter is important.
		/// </summary>
		/// <param name="folderID">ID of folder.</param>
		/// <param name="label">Name of the Node.</param>
		/// <param name="allConfigurations">If true then shall get configurations by all types from folder.</param>
		/// <param name="isInitializeNode">If true then this node is temporary and this node's purpose is to cause expand animation.</param>
		public FolderNode(string folderID, string label, bool allConfigurations, bool isInitializeNode)
			: base(new FolderModel(folderID, label, allConfigurations, isInitializeNode))
		{
			// Takes a flag for all configurations instead of a type array; this overload passes no
			// session id.
			Label = label;
		}

/// <summary>
         /// This constructor is to create new FolderNode where allConfigurations parameter is important.
         /// </summary>
         /// <param name="folderID">ID of folder.</param>
         /// <param name="label">Name of the Node.</param>
         /// <param name="allConfigurations">If true then shall get configurations by all types from folder.</param>
         /// <param name="isInitializeNode">If true then this node is temporary and this node's purpose is to cause expand animation.</param>
         /// <param name="sessionID">Session ID for query, can be null.</param>
         public FolderNode(string folderID, string label, bool allConfigurations, bool isInitializeNode, string sessionID)
             : base(new FolderModel(folderID, label, allConfigurations, isInitializeNode, sessionID))
         {
             // Only this overload and the first one pass a session id through, so choose one of
             // them when the query must be tied to a session.
             Label = label;
         }
		
		/// <summary>
		/// Full path of the folder.
		/// </summary>
		public string FullPath { get => fullPath; set => fullPath = value; }
		
	    /// <summary>
	    /// This property is used for getting the Appropriate icon. 
	    /// </summary>
	    public string FolderBehaviourType { get => folderBehaviourType; set => folderBehaviourType = value; }
	}
}
