using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Tree;

namespace Welnotec.Core.Dialogs
{
	/// <summary>
	/// The root of the tree that browses the folders holding elements of one type: the folder
	/// (or, without one, the root folders) with its sub folders and elements.
	/// </summary>
	public class BrowseNodeRootModel : SilverNodeModelBase<BrowseTreeModel>
	{
		public BrowseNodeRootModel(string folderId, ElementType elementType, string subElementType, bool includeTemplates)
			: base(new BrowseTreeModel(folderId, elementType, subElementType, includeTemplates))
		{
			this.Label = "Folders";
		}
	}

	/// <summary>
	/// A folder of the browse tree.
	/// </summary>
	public class BrowseFolderModel : SilverNodeModelBase<BrowseTreeModel>
	{
		public BrowseFolderModel(Folder folder, ElementType elementType, string subElementType, bool includeTemplates)
			: base(new BrowseTreeModel(folder.FolderID, elementType, subElementType, includeTemplates))
		{
			this.Folder = folder;
			this.Label = folder.EntityName;
			this.IsSelectable = true;
		}

		public Folder Folder { get; private set; }
	}

	/// <summary>
	/// An element of the browse tree.
	/// </summary>
	public class BrowseLeafModel : SilverNodeModelBase<BrowseTreeModel>
	{
		public BrowseLeafModel(DesignerFolderItem item)
			: base(null)
		{
			this.DesignerFolderItem = item;
			this.Label = item.Name;
		}

		public override ISilverTreeModel Children
		{
			get { return null; }
		}

		public DesignerFolderItem DesignerFolderItem { get; private set; }
	}

	/// <summary>
	/// The content of one folder of the browse tree, read from the server when first opened: the
	/// sub folders holding elements of the type, then the elements of the type in the folder (a
	/// root level lists folders only).
	/// </summary>
	public class BrowseTreeModel : ISilverTreeAsyncModel
	{
		private readonly string folderId;
		private readonly ElementType elementType;
		private readonly string subElementType;
		private readonly bool includeTemplates;
		private ISilverNodeModel[] nodes;

		public BrowseTreeModel(string folderId, ElementType elementType, string subElementType, bool includeTemplates)
		{
			this.folderId = folderId;
			this.elementType = elementType;
			this.subElementType = subElementType;
			this.includeTemplates = includeTemplates;
		}

		public ISilverNodeModel[] Nodes
		{
			get { return this.nodes; }
		}

		public bool IsInitialized
		{
			get { return this.nodes != null; }
		}

		public event EventHandler Initialized;
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public void Initialize()
		{
			SilverDispatcher.StartThread(this.Load);
		}

		private void Load()
		{
			try
			{
				List<ISilverNodeModel> list = new List<ISilverNodeModel>();
				Folder[] folders = string.IsNullOrWhiteSpace(this.folderId)
					? SilverServices.ConfigSerivce.FindRootFoldersWithConfigurations(SilverServices.Context, this.elementType)
					: SilverServices.ConfigSerivce.FindSubFoldersWithConfigurations(SilverServices.Context, this.folderId, this.elementType);
				foreach (Folder folder in (folders ?? new Folder[0]).Where(f => f != null).OrderBy(f => f.EntityName))
					list.Add(new BrowseFolderModel(folder, this.elementType, this.subElementType, this.includeTemplates));

				if (!string.IsNullOrWhiteSpace(this.folderId))
				{
					ElementType[] types = this.includeTemplates ? new[] { this.elementType, ElementType.OptionTemplate } : new[] { this.elementType };
					DesignerFolderItem[] items = SilverServices.ConfigSerivce.SearchDesignerItems(SilverServices.Context, string.Empty, this.folderId, new string[0], types, this.subElementType);
					foreach (DesignerFolderItem item in (items ?? new DesignerFolderItem[0]).Where(i => i != null && i.EntityFolderId == this.folderId).OrderBy(i => i.Name))
						list.Add(new BrowseLeafModel(item));
				}

				this.nodes = list.ToArray();
			}
			catch (Exception ex)
			{
				if (this.InitializeError != null)
					SilverDispatcher.Send(() => this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex)));
				return;
			}
			if (this.Initialized != null)
				SilverDispatcher.Send(() => this.Initialized(this, EventArgs.Empty));
		}
	}
}
