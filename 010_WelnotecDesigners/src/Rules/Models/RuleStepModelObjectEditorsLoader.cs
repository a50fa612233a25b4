/*
 * Loads the object-editor menu items for a rule step off the UI thread. When called on the UI
 * thread it restarts itself on a new thread and returns. It then fetches the items from the model
 * and sends either the items or the caught exception through the dispatcher to any subscribers.
 */
using DecisionsFramework;
using DecisionsFramework.SL;

using NorbeTix.UI.Controls;
using NorbeTix.UI;
using System;

namespace Welnotec.Designers.Rules.Models
{
	public sealed class RuleStepModelObjectEditorsLoader : IContextMenuItemsLoader
	{
		private RuleStepModel model;

		public RuleStepModelObjectEditorsLoader(RuleStepModel model)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			this.model = model;
		}

		public void LoadAsync()
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(LoadAsync);
				return;
			}

			try
			{
				var items = new System.Collections.Generic.List<ContextMenuItem>();
				// A null result from the model is treated as an empty item list.
				items.AddRange(model.GetObjectEditorsItems(new ContextMenuItem[] { }) ?? new ContextMenuItem[] { });

				if (ItemsLoaded != null)
					SilverDispatcher.Send(ItemsLoaded, this, items.ToArray());
			}
			catch (Exception ex)
			{
				if (ErrorLoadingItems != null)
					SilverDispatcher.Send(ErrorLoadingItems, this, ex);
			}
		}

		public event Action<IContextMenuItemsLoader, System.Exception> ErrorLoadingItems;
		public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;
	}
}
