/*
 * Loads one level of a report browsing tree on a background thread. When no folder id is set it
 * lists the root folders; otherwise it lists the subfolders of that folder, followed by the
 * reports stored directly in it. Each folder becomes a ReportTreeNode with its own model, so
 * deeper levels load only when those nodes initialize. Results appear through Nodes once loading
 * succeeds, and Initialized or InitializeError is raised through SilverDispatcher.Send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Form;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class ReportTreeModel : ISilverTreeAsyncModel
	{
		#region Globals

		private string folderId;

		#region ISilverTreeModel Members

		/// <summary>
		/// Null means loading never started, false means loading or failed, and true means loaded;
		/// Initialize uses the null state so that loading starts at most once.
		/// </summary>
		private bool? initialized = null;
		private ISilverNodeModel[] nodes = null;

		#endregion

		#endregion

		#region Constructor

		public ReportTreeModel(string folderId)
		{
			this.folderId = folderId;
		}

		#endregion

		#region ISilverTreeStringModel Members

		public void Initialize()
		{
			if (this.initialized != null) return;
			this.initialized = false;

			SilverDispatcher.StartThread(this.InitializeAsync);
		}

		#endregion

		#region ISilverTreeModel Members

		public event EventHandler Initialized;

		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public bool IsInitialized
		{
			get { return this.initialized ?? false; }
		}


		public ISilverNodeModel[] Nodes
		{
			// Returns null until a successful load has set initialized to true.
			get { return this.IsInitialized ? this.nodes : null; }
		}

		#endregion

		#region Private Methods

		private void InitializeAsync()
		{
			try
			{
				var nodes = new List<ISilverNodeModel>();

				Folder[] folders = null;
				if (string.IsNullOrWhiteSpace(this.folderId))
					folders = SilverServices.ConfigSerivce.FindRootFoldersWithConfigurations(
						SilverServices.Context,
						ElementType.Report);
				else
					folders = SilverServices.ConfigSerivce.FindSubFoldersWithConfigurations(
						SilverServices.Context,
						this.folderId,
						ElementType.Report);

				// A null folder result counts as no folders; null entries and folders hidden from
				// the tree are skipped.
				folders = folders ?? new Folder[0];
				foreach (var folder in folders)
				{
					if (folder == null || !folder.ShowInTree)
						continue;

					nodes.Add(new ReportTreeNode(folder.EntityName, folder.FolderID));
				}

				// Reports are listed only inside a named folder, never at root level.
				if (!string.IsNullOrWhiteSpace(this.folderId))
				{
					var reports = SilverServices.ConfigSerivce.FindConfigurationsInFolder(
						SilverServices.Context,
						this.folderId,
						ElementType.Report);

					foreach (var report in reports)
					{
						if (report == null)
							continue;

						nodes.Add(new ReportDocumentNode(report));
					}
				}

				// The nodes array is assigned before the flag is set, so Nodes does not return
				// null after IsInitialized turns true.
				this.nodes = nodes.ToArray();
				this.initialized = true;

				if (this.Initialized != null)
					SilverDispatcher.Send(() => this.Initialized(this, EventArgs.Empty));
			}
			catch (Exception ex)
			{
				// On failure initialized stays false, so IsInitialized remains false and a later
				// Initialize call does not start another load.
				if (this.InitializeError != null)
					SilverDispatcher.Send(error => this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(error)), ex);
			}
		}


		#endregion
	}
}
