/*
 * Builds a flat, label-sorted list of favorite flow-step toolbox entries for one flow session and
 * loads it on a background thread. Initialize starts the first load. InitializeAsync clears the
 * node collection, merges the service's favorite steps with pinned favorite element registrations
 * of three element types, then adds one node per entry. Each add or remove on the observable
 * collection is relayed as NodeAdded or NodeRemoved. Refresh reruns the load under a lock, but
 * only after a successful first load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.SearchFilters;
using NorbeTix.UI;
using NorbeTix.UI.Logging;
using NorbeTix.UI.Tree;
using Welnotec.Designers.Flows;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Flows.Toolbox
{
	public sealed class FlowToolboxFavoritesTreeModel : ISilverTreeAsyncModel
	{
		/// <summary>
		/// Construct a new FlowToolboxFavoritesTreeModel for the Toolbox information for flow step favorites for root nodes.
		/// </summary>
		/// <param name="flowSessionId">The flow session ID, which is necessary for retrieval of state-dependent information from the service.</param>
		public FlowToolboxFavoritesTreeModel( string flowSessionId )
		{
			this.flowSessionId = flowSessionId;
			
			nodes.CollectionChanged += new NotifyCollectionChangedEventHandler(OnNodesCollectionChanged);
		}

		private void OnNodesCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			if( e.Action == NotifyCollectionChangedAction.Add )
			{ // added
				if( e.NewItems != null && NodeAdded != null )
				{
					for( int i = 0; i < e.NewItems.Count; ++i )
					{
						// Positions are consecutive from the start index: two items added at index
						// 3 raise events for indexes 3 and 4, each reading the node now at that
						// position.
						int index = e.NewStartingIndex + i;
						NodeAdded( this, new SilverTreeModelEventArgs( nodes[index], index ) );
					}
				}
			}
			else if( e.Action == NotifyCollectionChangedAction.Remove )
			{ // removed
				if( e.OldItems != null && NodeRemoved != null )
				{
					for( int i = 0; i < e.OldItems.Count; ++i )
					{
						// Items that are not nodes are skipped, but they still advance the index
						// for the items after them.
						if( !( e.OldItems[i] is ISilverNodeModel ) ) { continue; }
						ISilverNodeModel node = e.OldItems[i] as ISilverNodeModel;
						int index = e.OldStartingIndex + i;
						NodeRemoved( this, new SilverTreeModelEventArgs( node, index ) );
						// Disposal happens after the event, so handlers still get a live node; any
						// exception from Dispose is swallowed.
						if( node is IDisposable )
						{
							try { ( (IDisposable)node ).Dispose(); }
							catch { } // no biggie
						}
					}
				}
			}
			else
			{
				// Replace, Move and Reset are rejected, which is why the reload removes nodes one
				// at a time instead of clearing the collection.
				throw new InvalidOperationException("Collection had an unsupported change.");
			}
		}
		
		public event SilverTreeModelEventHandler NodeAdded;
		
		public event SilverTreeModelEventHandler NodeRemoved;
		
		public ISilverNodeModel[] Nodes
		{
			get { return nodes.ToArray(); }
		}
		
		public void Initialize()
		{
			// Null means no load has started, false means loading or failed, and true means
			// loaded. Once any load has started, later calls do nothing, even after a failure.
			if( initialized.HasValue ) { return; }
			
			initialized = false;

			SilverDispatcher.StartThread(this.InitializeAsync);
		}
		
		public event EventHandler Initialized;
		
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;
		
		public bool IsInitialized
		{
			get { return initialized.GetValueOrDefault(); }
		}
		
		/// <summary>
		/// Provides the initialization semantics to construct the toolbox information for Flow Step favorites and populate this
		/// tree model.
		/// </summary>
		private void InitializeAsync()
		{
			try
			{
				// Removing from index 0 raises one Remove event per node, each with index 0.
				while( nodes.Count > 0 ) { nodes.RemoveAt(0); }
				var service = new FlowEditServiceClient();
				// A null service result is treated as an empty list.
				List<FlowStepToolboxInformation> favorites = new List<FlowStepToolboxInformation>(service.GetToolboxFavoriteSteps(SilverServices.Context, this.flowSessionId) ?? new FlowStepToolboxInformation[0]);

				favorites.AddRange(GetGenericFavorites(ElementType.RootType));
				favorites.AddRange(GetGenericFavorites(ElementType.SubFlow));
				favorites.AddRange(GetGenericFavorites(ElementType.UserStory));
				
				if( favorites.Count > 0 )
				{
					// Service and folder favorites are sorted together with culture-sensitive
					// label comparison.
					favorites.Sort( (a,b) => a.Label.CompareTo(b.Label));
					for (int i = 0; i < favorites.Count; ++i)
					{
						nodes.Add(new FlowToolboxStepNodeModel(favorites[i]));
					}
				}
				
				// On an exception this is never reached, so the flag stays false and Refresh will
				// not reload.
				initialized = true;
				
				if (Initialized != null)
				{
					Initialized(this, EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				ex.LogWarning();
				if (InitializeError != null)
				{
					InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex));
				}
			}
		}

		private IEnumerable<FlowStepToolboxInformation> GetGenericFavorites(ElementType favType)
		{
			var favorites = SilverServices.FolderService.GetMyFavoriteEntities(SilverServices.Context, new EntityTypeInfo[]{ new EntityTypeInfo{ EntityTypeName = typeof(ElementRegistration).FullName } }, DecisionsFramework.ServiceLayer.Services.SearchFilters.EntitySearchFiltersRegistry.BuildElementRegistrationFilters(new ElementType[] { favType }, string.Empty, true, string.Empty));
			foreach(var fav in favorites ?? new FavoriteReturn[0])
			{
				// Null, unpinned or unnamed favorites are skipped.
				if(fav == null || !fav.IsPinned || string.IsNullOrWhiteSpace(fav.Name))
					continue;

				FlowStepToolboxItemType itemType;
				// Matches the element type's name against the toolbox item types and falls back to
				// Step when no member has that name.
				if (!Enum.TryParse(favType.ToString(), out itemType))
					itemType = FlowStepToolboxItemType.Step;

				yield return new FlowStepToolboxInformation { 
					ItemType = itemType, CanBeFavorite = true, IsFavorite = true, Label = fav.Name, StepId = fav.ReferenceId};
			}
		}

		internal void Refresh() 
		{
			// This amounts to initialized == true.
			if (initialized.GetValueOrDefault() && initialized.HasValue)
				SilverDispatcher.StartThread(this.ReloadAsync);
		}

		private void ReloadAsync()
		{
			// Only reloads take this lock, so the first load started by Initialize can still
			// overlap a reload.
			lock (reloadLock)
			{
				InitializeAsync();
			}
		}

		private ObservableCollection<ISilverNodeModel> nodes = new ObservableCollection<ISilverNodeModel>();
		private string flowSessionId;
		private bool? initialized = null;
		private readonly object reloadLock = new object();
	}
}
