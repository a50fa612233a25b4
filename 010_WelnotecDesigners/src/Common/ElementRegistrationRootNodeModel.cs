using System;
using System.Collections.Generic;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Common
{
	/// <summary>
	/// Root of an element registration picker tree for one element type. With a parent
	/// registration id the tree starts in the parent registration's folder; without one (or when
	/// the parent has no folder) it lists the root folders that hold registrations of the type.
	/// </summary>
	public class ElementRegistrationRootNodeModel : SilverNodeModelBase<ElementRegistrationTypeTreeModel>
	{
		public ElementRegistrationRootNodeModel(ElementType elementType, string parentRegistrationId)
			: base(new ElementRegistrationTypeTreeModel(elementType, null, parentRegistrationId))
		{
			this.Label = elementType.ToString();
		}
	}

	/// <summary>
	/// A folder node whose children (sub folders, then registrations) load when it is opened.
	/// </summary>
	public class ElementRegistrationTypeFolderNode : SilverNodeModelBase<ElementRegistrationTypeTreeModel>
	{
		public ElementRegistrationTypeFolderNode(ElementType elementType, Folder folder)
			: base(new ElementRegistrationTypeTreeModel(elementType, folder.FolderID, null))
		{
			this.Label = folder.EntityName;
		}
	}

	/// <summary>
	/// A leaf node for one element registration; the pickers hand on its RegistrationId.
	/// </summary>
	public class ElementRegistrationNodeModel : SilverNodeModelBase<DummyTreeModel>
	{
		public ElementRegistrationNodeModel(ElementRegistration registration)
			: base(new DummyTreeModel())
		{
			this.Registration = registration;
			this.Label = registration.EntityName;
		}

		public ElementRegistration Registration { get; private set; }

		public string RegistrationId
		{
			get { return this.Registration.ComponentRegistrationId; }
		}
	}

	/// <summary>
	/// Loads, on a worker thread, the folders holding registrations of one element type below a
	/// folder (root folders for no folder) and the registrations in that folder.
	/// </summary>
	public class ElementRegistrationTypeTreeModel : ISilverTreeAsyncModel
	{
		private readonly ElementType elementType;
		private readonly string parentRegistrationId;
		private string folderId;
		// Null: never started; false: loading; true: loaded.
		private bool? initialized = null;
		private ISilverNodeModel[] nodes = null;

		public ElementRegistrationTypeTreeModel(ElementType elementType, string folderId, string parentRegistrationId)
		{
			this.elementType = elementType;
			this.folderId = folderId;
			this.parentRegistrationId = parentRegistrationId;
		}

		public event EventHandler Initialized;

		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public bool IsInitialized
		{
			get { return this.initialized ?? false; }
		}

		public ISilverNodeModel[] Nodes
		{
			get { return this.IsInitialized ? this.nodes : null; }
		}

		public void Initialize()
		{
			if (this.initialized != null) return;
			this.initialized = false;
			SilverDispatcher.StartThread(this.InitializeAsync);
		}

		private void InitializeAsync()
		{
			try
			{
				if (string.IsNullOrWhiteSpace(this.folderId) && !string.IsNullOrWhiteSpace(this.parentRegistrationId))
				{
					var parent = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.parentRegistrationId);
					if (parent != null)
						this.folderId = parent.EntityFolderID;
				}

				var list = new List<ISilverNodeModel>();
				Folder[] folders = string.IsNullOrWhiteSpace(this.folderId)
					? SilverServices.ConfigSerivce.FindRootFoldersWithConfigurations(SilverServices.Context, this.elementType)
					: SilverServices.ConfigSerivce.FindSubFoldersWithConfigurations(SilverServices.Context, this.folderId, this.elementType);
				foreach (var folder in folders ?? new Folder[0])
				{
					if (folder != null && folder.ShowInTree)
						list.Add(new ElementRegistrationTypeFolderNode(this.elementType, folder));
				}

				// Registrations are listed only inside a folder; the root level shows folders alone.
				if (!string.IsNullOrWhiteSpace(this.folderId))
				{
					var registrations = SilverServices.ConfigSerivce.FindConfigurationsInFolder(SilverServices.Context, this.folderId, this.elementType);
					foreach (var registration in registrations ?? new ElementRegistration[0])
					{
						if (registration != null)
							list.Add(new ElementRegistrationNodeModel(registration));
					}
				}

				this.nodes = list.ToArray();
				this.initialized = true;
				if (this.Initialized != null)
					SilverDispatcher.Send(() => this.Initialized(this, EventArgs.Empty));
			}
			catch (Exception ex)
			{
				if (this.InitializeError != null)
					SilverDispatcher.Send(error => this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(error)), ex);
			}
		}
	}
}
