/*
 * Keeps a name-sorted list of the current user's favorite element registrations of the given
 * types, as FlowToolboxStepNodeModel leaves. Initialize starts one background load. After that,
 * favorites-bus messages about element favorites trigger full reloads on new threads, and each
 * reload clears and refills the nodes under a lock. Every add and remove in the collection is
 * forwarded as NodeAdded or NodeRemoved with its index, and removed nodes are disposed. Dispose
 * must be called to detach the bus listeners and stop further reloads.
 */
using NorbeTix.UI;
using NorbeTix.UI.Tree;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.SearchFilters;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using NorbeTix.UI.LocalServices;
using Logging = NorbeTix.UI.Logging;

namespace Welnotec.Designers.Flows.Toolbox
{
    public sealed class GenericFavoritesTreeModel : ISilverTreeAsyncModel, ISilverTreeDynamicModel, ISilverTreeModel, IDisposable
	{
		#region Private Members
		private ElementType[] favTypes = null;
		private string[] listenerIDs = null;
		/// <summary>
		/// Three states: null means no load was requested, false means loading or failed, and true
		/// means at least one load succeeded.
		/// </summary>
		private bool? initialized = null;
		private ObservableCollection<ISilverNodeModel> nodes = new ObservableCollection<ISilverNodeModel>();
		/// <summary>
		/// Serializes reloads, because Initialize and each bus message can start a separate thread.
		/// </summary>
		private readonly object initializeLock = new object();
		#endregion

		#region Constructors
		public GenericFavoritesTreeModel(params ElementType[] favTypes)
		{
			// Assigns the field and tests it in one step; without element types no listeners are
			// registered, so the list never reloads from the bus.
			if (!ArrayUtilities.IsEmpty(this.favTypes = favTypes))
			{
				listenerIDs = new string[]
				{
					NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus)
						.AddListener<FavoriteEntityAdded>(this.OnEntityAddedToFavorites, MessageThreadOption.NewThread),
					NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus)
						.AddListener<FavoriteEntityRemoved>(this.OnEntityRemovedFromFavorites, MessageThreadOption.NewThread)
				};
			}

			nodes.CollectionChanged += OnNodesCollectionChanged;
		}

		private void OnEntityAddedToFavorites(FavoriteEntityAdded message)
		{
			// Any element-favorite change triggers a complete reload instead of a single insert or
			// removal.
			if (message.Entity != null && message.Entity.TypeOfFavorite == FavoriteReferenceType.Element) SilverDispatcher.StartSafeThread(this.InitializeAsync);
		}
		private void OnEntityRemovedFromFavorites(FavoriteEntityRemoved message)
		{
			if (message.Entity != null && message.Entity.TypeOfFavorite == FavoriteReferenceType.Element) SilverDispatcher.StartSafeThread(this.InitializeAsync);
		}
		#endregion

		#region Destructors
		public void Dispose()
		{
			if (listenerIDs != null && listenerIDs.Length > 0)
			{
				foreach (string listenerID in listenerIDs)
				{
					NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus)
						.RemoveListener(listenerID);
				}
				// Clearing the ids makes a second Dispose call do nothing.
				listenerIDs = null;
			}
		}
		#endregion

		#region ISilverTreeDynamicModel Related
		/// <summary>
		/// For example, adding to a three-item list gives NewStartingIndex 3, so NodeAdded reports
		/// index 3. Reset, Replace and Move throw, so the list must only change through single adds
		/// and removes.
		/// </summary>
		private void OnNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				if (e.NewItems != null && this.NodeAdded != null)
				{
					for (int index = 0; index < e.NewItems.Count; index++)
					{
						int realIndex = e.NewStartingIndex + index;
						this.NodeAdded(this, new SilverTreeModelEventArgs(nodes[realIndex], realIndex));
					}
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				if (e.OldItems != null && this.NodeRemoved != null)
				{
					for (int index = 0; index < e.OldItems.Count; index++)
					{
						ISilverNodeModel node = e.OldItems[index] as ISilverNodeModel;
						if (node == null) continue;

						int realIndex = e.OldStartingIndex + index;
						this.NodeRemoved(this, new SilverTreeModelEventArgs(node, realIndex));

						// A node that throws while disposing is skipped, so the remaining removals
						// are still reported.
						if (node is IDisposable)
						{
							try
							{
								((IDisposable)node).Dispose();
							}
							catch { }
						}
					}
				}
			}
			else throw new InvalidOperationException("Collection had an unsupported change.");
		}
		public event SilverTreeModelEventHandler NodeAdded;
		public event SilverTreeModelEventHandler NodeRemoved;
		public ISilverNodeModel[] Nodes
		{
			// Returns a copy, so callers never enumerate the live collection while a reload
			// changes it.
			get { return nodes.ToArray(); }
		}
		#endregion

		#region ISilverTreeAsyncModel Implementation
		public void Initialize()
		{
			// Only the first call starts a load, and later calls return even after a failure;
			// bus-triggered reloads do not go through this check.
			if (this.initialized != null) return;

			this.initialized = false;
			SilverDispatcher.StartThread(this.InitializeAsync);
		}
		public event EventHandler Initialized;
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
		public bool IsInitialized
		{
			get
			{
				return this.initialized ?? false;
			}
		}
		private void InitializeAsync()
		{
			lock (initializeLock)
			try
			{
				while (nodes.Count > 0) nodes.RemoveAt(0);
				if (this.favTypes != null && this.favTypes.Length > 0)
				{
					FavoriteReturn[] results = SilverServices.FolderService.GetMyFavoriteEntities(SilverServices.Context, new EntityTypeInfo[]{
						new EntityTypeInfo()
						{
							EntityTypeName = typeof(ElementRegistration).FullName
						}
					}, EntitySearchFiltersRegistry.BuildElementRegistrationFilters(this.favTypes, String.Empty, true, String.Empty));

					if (results != null && results.Length > 0)
					{
						// Sorts by name with culture-aware comparison, so "Add" comes before
						// "Concat".
						Array.Sort(results, (a, b) => a.Name.CompareTo(b.Name));

						for (int index = 0; index < results.Length; index++)
						{
							FavoriteReturn result = results[index];

							FlowStepToolboxItemType type;
							// Text that does not parse falls back to the default item type, and
							// GetFavoriteActions then uses the flow toolbox header for it.
							if (!Enum.TryParse(result.ToString(), out type)) type = default(FlowStepToolboxItemType);

							FlowStepToolboxInformation info = new FlowStepToolboxInformation()
							{
								ItemType = type,
								CanBeFavorite = true,
								IsFavorite = true,
								Label = result.Name,
								StepId = result.ReferenceId
							};

							// Each add raises NodeAdded on this background thread, not on the UI
							// thread.
							nodes.Add(new FlowToolboxStepNodeModel(info));
						}
					}
				}

				// Set, and Initialized raised, after every successful load, including reloads.
				this.initialized = true;
				if (this.Initialized != null) this.Initialized(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				// On failure the state flag is left as it was, and nodes added before the error
				// stay in the list.
				Logging.Extenders.LogWarning(ex);
				if (this.InitializeError != null) this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
			}
		}
		#endregion
	}
}
