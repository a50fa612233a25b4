using System;

namespace NorbeTix.UI.Forms
{
	/// <summary>
	/// A quick-add menu entry whose sub-items are known at once (no loading): SubItems holds them
	/// (none by default), and LoadAsyncItems only reports them loaded.
	/// </summary>
	public abstract class QuickAddSyncItemBase : IFormQuickAddItem
	{
		protected QuickAddSyncItemBase(string label)
		{
			this.Label = label;
		}

		public string Label { get; protected set; }

		public bool HasAsyncItems
		{
			get { return false; }
		}

		public virtual IFormQuickAddItem[] SubItems
		{
			get { return new IFormQuickAddItem[0]; }
		}

		public void LoadAsyncItems()
		{
			Action<IFormQuickAddItem> handler = this.ItemsLoaded;
			if (handler != null)
				handler(this);
		}

		public event Action<IFormQuickAddItem> ItemsLoaded;

		/// <summary>
		/// Never raised: there is nothing to load.
		/// </summary>
		public event Action<IFormQuickAddItem, Exception> ErrorLoadingItems { add { } remove { } }

		public override string ToString()
		{
			return this.Label;
		}
	}

	/// <summary>
	/// A quick-add leaf entry that acts on the designer at once when picked.
	/// </summary>
	public abstract class QuickAddSyncItemActionBase : QuickAddSyncItemBase, IFormQuickAddActionItem
	{
		protected QuickAddSyncItemActionBase(string label)
			: base(label)
		{
		}

		public abstract void Execute(FormQuickAddContext context);
	}
}
