/*
 * Supplies the child nodes of one quick-add item to a tree that loads asynchronously. Items with
 * synchronous sub-items are set up in the constructor. Items with async sub-items are loaded when
 * Initialize is called: the model subscribes to the item's load events and builds nodes when
 * loading finishes. The Initialized and InitializeError events are raised on the dispatcher. Each
 * child becomes a nested tree node if it has sub-items, or else an action or wizard leaf.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public class QuickAddTreeModel : ISilverTreeAsyncModel
	{
		private IFormQuickAddItem quickAddItem;
		/// <summary>
		/// Three states: null means loading has not started, false means it is in progress, and
		/// true means the nodes are ready.
		/// </summary>
		private bool? initialized = null;
		private ISilverNodeModel[] nodes = null;


		public event EventHandler Initialized;
		public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public QuickAddTreeModel(IFormQuickAddItem rootItem)
		{
			if (rootItem == null)
				throw new ArgumentNullException("rootItem");

			this.quickAddItem = rootItem;

			// Synchronous items are ready at once, so Initialize later returns without starting a
			// thread.
			if (!this.quickAddItem.HasAsyncItems)
				SetupItems(this.quickAddItem.SubItems);
		}

		/// <summary>
		/// Synchronized, so two concurrent calls cannot both see null and start two loads.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Initialize()
		{
			if (this.initialized.HasValue)
				return;

			this.initialized = false;
			SilverDispatcher.StartThread(this.InitializeAsync);
		}

		private void InitializeAsync()
		{
			if (this.quickAddItem.HasAsyncItems)
			{
				this.quickAddItem.ItemsLoaded += OnQuickAddItemsLoaded;
				this.quickAddItem.ErrorLoadingItems += OnQuickAddItemCrash;
				this.quickAddItem.LoadAsyncItems();
			}
			else
			{
				// Duh...I think this can't crash, but just to be safe.
				try
				{
					SetupItems(this.quickAddItem.SubItems);
				}
				catch (Exception ex)
				{
					OnQuickAddItemCrash(this.quickAddItem, ex);
				}
			}
		}

		private void OnQuickAddItemCrash(IFormQuickAddItem source, Exception ex)
		{
			// Ignores events from any item but this model's own.
			if (source != this.quickAddItem)
				return;

			// Both handlers are removed on error as well as on success, so a later reload of the
			// item does not reach this model again.
			this.quickAddItem.ItemsLoaded -= OnQuickAddItemsLoaded;
			this.quickAddItem.ErrorLoadingItems -= OnQuickAddItemCrash;

			if (this.InitializeError != null)
				SilverDispatcher.Send(delegate(Exception x)
				{
					this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(x));

				}, ex);
		}

		private void OnQuickAddItemsLoaded(IFormQuickAddItem source)
		{
			if (source != this.quickAddItem)
				return;

			this.quickAddItem.ItemsLoaded -= OnQuickAddItemsLoaded;
			this.quickAddItem.ErrorLoadingItems -= OnQuickAddItemCrash;
			SetupItems(this.quickAddItem.SubItems);
		}

		public bool IsInitialized
		{
			get { return this.initialized ?? false; }
		}

		public ISilverNodeModel[] Nodes
		{
			// Returns null while loading and an empty array once loaded with no items, so callers
			// can tell 'not ready' from 'empty'.
			get { return !this.IsInitialized ? null : this.nodes ?? new ISilverNodeModel[0]; }
		}

		private void SetupItems(IFormQuickAddItem[] items)
		{
			// Null sub-items count as none. Nodes are built before the flag is set to true.
			this.nodes = (items ?? new IFormQuickAddItem[0]).Select(i => CreateNode(i)).ToArray();
			this.initialized = true;

			if (this.Initialized != null)
				SilverDispatcher.Send(delegate()
				{
					this.Initialized(this, EventArgs.Empty);
				});
		}

		private ISilverNodeModel CreateNode(IFormQuickAddItem item)
		{
			// Any item with sub-items, or with sub-items still to load, becomes a nested node with
			// its own model, even if it is also an action or wizard item.
			if (item.HasAsyncItems || !item.SubItems.IsEmpty())
			{
				return new QuickAddTreeNode(item);
			}
			else
			{
				if (item is IFormQuickAddActionItem)
				{
					return new QuickAddTreeLeafActionNode((IFormQuickAddActionItem)item);
				}
				else if (item is IFormQuickAddWizardItem)
				{
					return new QuickAddTreeLeafWizardNode((IFormQuickAddWizardItem)item);
				}
				else
				{
					// An item that is neither an action nor a wizard gives a null entry in the
					// node array.
					return null;
				}
			}
		}
	}
}
