/*
 * Builds the context menu items for a report element off the UI thread and hands them back through
 * events. The delete, rename and object editor items each appear only when their callback was
 * given. Object editor items also need a remote context ID, from which a read-only remote context
 * is opened to list the editors. That context is kept so Dispose can end its edit session.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Reports.Components
{
	internal sealed class SilverReportElementContextMenuBuilder : IContextMenuItemsLoader, IDisposable
	{
		private SilverReportElement element;
		private Action<ContextMenuItem> deleteActionCallback;
		private Action<ContextMenuItem> renameActionCallback;
		private Action<ContextMenuItem> objectEditorActionCallback;
		private DecisionsFramework.Design.Properties.IContextProvider privateProvider = null;

		public SilverReportElementContextMenuBuilder(SilverReportElement element, Action<ContextMenuItem> deleteActionCallback, Action<ContextMenuItem> renameActionCallback, Action<ContextMenuItem> objectEditorActionCallback)
		{
			// Callbacks may be null, which just leaves out their items, but the element may not.
			if (element == null)
				throw new ArgumentNullException("element");
			this.element = element;
			this.deleteActionCallback = deleteActionCallback;
			this.renameActionCallback = renameActionCallback;
			this.objectEditorActionCallback = objectEditorActionCallback;

		}

		public void LoadAsync()
		{
			// Called on the UI thread, the method restarts itself on a background thread and
			// returns, so the work below runs only off that thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(this.LoadAsync);
			}
			else
			{
				try
				{
					List<ContextMenuItem> items = new List<ContextMenuItem>();
					if (deleteActionCallback != null)
					{
						items.Add(new ContextMenuItem(element.IsDataSource ? "Delete Data Source" : "Delete Filter", "welnotec.designer;component/Reports/Controls/Images/delete2.png", deleteActionCallback, false)
						{
							Tag = element
						});
					}
					if (renameActionCallback != null)
						items.Add(new ContextMenuItem("Edit Name", renameActionCallback)
						{
							Tag = element
						});
					if (objectEditorActionCallback != null && !string.IsNullOrWhiteSpace(element.RemoteContextID))
					{
						RemoteContextBuilder builder = new RemoteContextBuilder(element.RemoteContextID, createEditableContext: false);
						builder.CreateContext();
						RemoteContextProvider provider = builder.Context as RemoteContextProvider;
						if (provider != null)
						{
							// Kept so Dispose can call EditComplete on it.
							privateProvider = provider;
							provider.GetRootNodes();
							ObjectEditorInformation objectEditors = provider.GetObjectEditors();
							if (objectEditors != null && objectEditors.Editors != null)
							{
								// Editor creation and initialization run through
								// SilverDispatcher.Send. Only editors that implement
								// IObjectEditorCustomUI are initialized and added; others are
								// dropped.
								Action action = (Action)(() =>
								{
									ISilverContext silverContext = Extenders.GetProvidedStuff<ISilverContext>(element);
									foreach (EditorInformation current in objectEditors.Editors)
									{
										IObjectEditor objectEditor = TypeUtilities.InstantiateFromString<IObjectEditor>(current.EditorClassName);
										if (objectEditor is IObjectEditorCustomUI)
										{
											objectEditor.Initialize(silverContext, provider, current);
											items.Add(new ContextMenuItem(current.Name, objectEditorActionCallback)
											{
												Tag = objectEditor
											});
										}
									}
								});
								SilverDispatcher.Send(action);
							}
						}
					}


					// Results go back through the dispatcher, and with no subscriber the built
					// items are discarded.
					if (ItemsLoaded != null)
					{
						SilverDispatcher.Send((ContextMenuItem[] x) =>
						{
							this.ItemsLoaded(this, x);
						}, items.ToArray());
					}
				}
				catch (Exception ex)
				{
					// Any failure while building items is reported only through ErrorLoadingItems,
					// and with no subscriber it is swallowed.
					if (ErrorLoadingItems != null)
					{
						SilverDispatcher.Send((Exception x) =>
						{
							this.ErrorLoadingItems(this, x);
						}, ex);
					}
				}
			}
		}
		public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;

		public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;

		public void Dispose()
		{
			if (privateProvider != null)
			{
				privateProvider.EditComplete(EditCompleteType.Normal);
				// Cleared so a second Dispose does nothing.
				privateProvider = null;
			}
		}
	}
}
