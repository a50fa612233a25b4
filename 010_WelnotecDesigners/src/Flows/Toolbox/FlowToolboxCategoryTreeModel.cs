/*
 * Builds the toolbox tree for a flow editing session: a tree model that loads its child nodes on a
 * background thread from the flow edit service, and a favorites node that wraps its own tree. With
 * an empty path the model adds favorites and recents nodes and listens on the favorites
 * notification bus. With certain single-segment paths it adds a generic favorites node instead. It
 * then fetches the subcategories and steps under the path, sorts each list, exposes the combined
 * array through Nodes and raises Initialized. Favorite changes are pushed into step nodes that are
 * already loaded, and Dispose removes the bus listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.ServiceLayer.Services;
using ConfigurationStorage = DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI;
using NorbeTix.UI.Logging;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Flows.Toolbox
{
	public sealed class FlowToolboxCategoryTreeModel : ISilverTreeAsyncModel
	{
		#region Fields

		private bool showFavorite = true;
		private bool showRecent = true;

		#endregion

		#region Constructors

		string[] nodePath;
		string flowSessionId;
		ISilverNodeModel[] nodes;
		/// <summary>
		/// Three states: null means Initialize was never called, false means loading is under way
		/// or failed, and true means nodes is filled.
		/// </summary>
		bool? initialized;

		internal FlowToolboxFavoritesNodeModel FavoritesNode { get; private set; }
		internal FlowToolboxRecentsNodeModel RecentsNode { get; private set; }

		/// <summary>
		/// Set only for the root model (empty path); Dispose uses these ids to unsubscribe.
		/// </summary>
		private string[] listenerIDs = null;

		public FlowToolboxCategoryTreeModel(string[] nodes, string flowSessionId, bool showFavorite = true, bool showRecent = true)
		{
			this.nodePath = nodes;
			this.flowSessionId = flowSessionId;
			this.initialized = null;
			this.showFavorite = showFavorite;
			this.FavoritesNode = null;
			this.showRecent = showRecent;
			this.RecentsNode = null;
			// Category models created in InitializeAsync always get a non-empty path, so only the
			// root model subscribes to favorite messages.
			if (nodePath == null || nodePath.Length == 0)
			{
				listenerIDs = new string[] {
					NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus).AddListener <FavoriteEntityAdded>(this.OnEntityAddedToFavorites, MessageThreadOption.Callback),
					NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus).AddListener <FavoriteEntityRemoved>(this.OnEntityRemovedFromFavorites, MessageThreadOption.Callback)
				};
			}
		}

		#endregion
		#region Logic

		private void OnEntityAddedToFavorites(FavoriteEntityAdded message)
		{
			// Only flow-step and reusable-step favorites are handled. Both the added and the
			// removed handler pass the entity's own IsPinned value on.
			if (message.Entity != null && new FavoriteReferenceType[] { FavoriteReferenceType.FlowStep, FavoriteReferenceType.ReusableStep }.Contains(message.Entity.TypeOfFavorite))
				this.RefreshFavoriteStatus(message.Entity.ReferenceId, message.Entity.IsPinned);
		}
		private void OnEntityRemovedFromFavorites(FavoriteEntityRemoved message)
		{
			if (message.Entity != null && new FavoriteReferenceType[] { FavoriteReferenceType.FlowStep, FavoriteReferenceType.ReusableStep }.Contains(message.Entity.TypeOfFavorite))
				this.RefreshFavoriteStatus(message.Entity.ReferenceId, message.Entity.IsPinned);
		}

		/// <summary>
		/// Breadth-first walk over every loaded level of the tree. Step nodes whose StepId equals
		/// referenceId get the new pin state. Each child's Children model is queued, except the
		/// favorites node's, which is refreshed as a whole at the end. A model whose Nodes is still
		/// null counts as empty.
		/// </summary>
		private void RefreshFavoriteStatus(string referenceId, bool isPinned)
		{
			Queue<ISilverTreeModel> queue = new Queue<ISilverTreeModel>();
			queue.Enqueue(this);
			while (queue.Count > 0)
			{
				ISilverTreeModel node = queue.Dequeue();
				foreach (ISilverNodeModel child in (node.Nodes ?? new ISilverNodeModel[0]))
				{
					var childStep = child as IFlowStepInformationNode;
					if (childStep != null)
					{
						if (childStep.Information != null && childStep.Information.StepId == referenceId)
							childStep.UpdateFavoriteStatus(isPinned);
					}
					if (child != (ISilverNodeModel)this.FavoritesNode && child.Children != null)
						queue.Enqueue(child.Children);
				}
			}
			if (this.FavoritesNode != null)
				this.FavoritesNode.Refresh();
		}

		#endregion
		#region ISilverTreeAsyncModel Members

		public void Initialize()
		{
			// Repeated calls do nothing. After a failure the flag stays false, so a later call
			// does not retry.
			if (this.initialized != null)
				return;
			this.initialized = false;
			// Initialized and InitializeError are raised on this background thread, not on the
			// caller's thread.
			SilverDispatcher.StartThread(this.InitializeAsync);
		}

		public event EventHandler Initialized;
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public bool IsInitialized { get { return this.initialized ?? false; } }

		private void InitializeAsync()
		{
			try
			{
				FlowEditServiceClient client = new FlowEditServiceClient();
				List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
				if (nodePath == null || nodePath.Length == 0)
				{
					// The favorites and recents nodes are created even when hidden, so
					// FavoritesNode can still be refreshed. Each node's expand flag is the
					// negation of its show flag.
					this.FavoritesNode = new FlowToolboxFavoritesNodeModel(flowSessionId, !showFavorite);
					if (showFavorite) 
						nodes.Add(this.FavoritesNode); 
					this.RecentsNode = new FlowToolboxRecentsNodeModel(flowSessionId, !showRecent);
					if (showRecent) 
						nodes.Add(this.RecentsNode);
				} else
				{
					// The path must match one of these names exactly and have a single segment;
					// any other path gets no generic favorites node.
					if (nodePath != null && nodePath.Length == 1 && nodePath[0] == "Forms [Interaction]")
					{
						nodes.Add(new GenericFavoritesNodeModel(ConfigurationStorage.ElementType.InteractiveScreen));
					}
					else if (nodePath != null && nodePath.Length == 1 && nodePath[0] == "Flows")
					{
						nodes.Add(new GenericFavoritesNodeModel(ConfigurationStorage.ElementType.Flow));
					}
					else if (nodePath != null && nodePath.Length == 1 && nodePath[0] == "Rules")
					{
						nodes.Add(new GenericFavoritesNodeModel(ConfigurationStorage.ElementType.BusinessRule));
					}
				}
				string[] categories = client.GetToolboxCategories(SilverServices.Context, flowSessionId, nodePath);
				if (categories != null && categories.Length > 0)
				{
					Array.Sort(categories, (a, b) => a.CompareTo(b));
					for (int i = 0; i < categories.Length; i++)
					{
						// Child path is this path plus the category, e.g. ["Rules"] with "Data"
						// gives ["Rules","Data"]. A null path is treated as empty.
						nodes.Add(new FlowToolboxCategoryNodeModel((nodePath ?? new string[0]).Concat(new string[] { categories[i] }).ToArray(), flowSessionId, null, true));
					}
				}
				FlowStepToolboxInformation[] steps = client.GetToolboxStepsInformation(SilverServices.Context, flowSessionId, nodePath);
				if (steps != null && steps.Length > 0)
				{
					// tree nodes alphabetized
					Array.Sort(steps, (a, b) => a.Label.CompareTo(b.Label));
					for (int i = 0; i < steps.Length; i++)
					{
						nodes.Add(new FlowToolboxStepNodeModel(steps[i]));
					}
				}
				// Nodes is assigned before the flag is set, so IsInitialized never reports true
				// while Nodes is still null.
				this.nodes = nodes.ToArray();
				initialized = true;
				if (this.Initialized != null)
					this.Initialized(this, EventArgs.Empty);
			}
			catch(Exception ex) 
			{
				// A failure leaves nodes unassigned and reports the exception through
				// InitializeError instead of throwing.
				ex.LogWarning();
				if (this.InitializeError != null)
					this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
			}
		}

		#endregion
		#region ISilverTreeModel Members

		public ISilverNodeModel[] Nodes
		{
			get { return this.nodes; }
		}

		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			if (listenerIDs != null && listenerIDs.Length > 0)
			{
				foreach (var sub in listenerIDs)
				{
					NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus).RemoveListener(sub);
				}
				// Clearing the ids makes a second Dispose call a no-op.
				listenerIDs = null;
			}
		}
		#endregion
	}

	public class FlowToolboxFavoritesNodeModel : SilverNodeModelBase<FlowToolboxFavoritesTreeModel>, ISilverNodeExpandedModel
	{
		#region Constructors

		/// <summary>
		/// Returned as IsExpanded, so the tree shows this node already expanded when the flag is
		/// true.
		/// </summary>
		bool autoExpand;
		public FlowToolboxFavoritesNodeModel(string flowSessionId, bool autoExpand)
			: base(new FlowToolboxFavoritesTreeModel(flowSessionId))
		{
			this.Label = "Favorite Steps";
			this.autoExpand = autoExpand;
		}
		/// <summary>
		/// Called by RefreshFavoriteStatus after a pin change so the wrapped favorites tree reloads
		/// its contents.
		/// </summary>
		internal void Refresh()
		{
			this.Model.Refresh();
		}

		#endregion
		#region ISilverNodeExpandedModel Members

		public bool IsExpanded
		{
			get { return this.autoExpand; }
		}

		#endregion
	}
}
