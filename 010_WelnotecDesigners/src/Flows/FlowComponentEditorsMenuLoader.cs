/*
 * Builds the context menu items for a flow component's object editors. LoadAsync starts a
 * FlowComponentContextBuilder for the component's session and step, without mapping nodes. When
 * the context arrives, OnBuilderContextCreated makes one menu item per editor the context reports,
 * tags each item with the provider and editor, and raises ItemsLoaded, or ErrorLoadingItems if the
 * load fails. Choosing an item runs that editor against the context. DisposeContext and the load
 * share a lock, so a context that arrives after disposal is cancelled instead of kept.
 */
using System;
using System.Linq;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Flows
{
	/// <summary>
	/// Provides context menu's in the flow editor's adorner for editing a component.
	/// </summary>
	public sealed class FlowComponentEditorsMenuLoader : IContextMenuItemsLoader
	{
		/// <summary>
		/// Held weakly so the loader does not keep the component alive; each use checks IsAlive and
		/// the target before going on.
		/// </summary>
		WeakReference component;
        /// <summary>
        /// null means no load has started, true means a load is running and false means it has
        /// ended; since LoadAsync runs only while null, a loader loads at most once, even after a
        /// failure.
        /// </summary>
        bool? loading = null;
		object disposeContextLock = new object();
		/// <summary>
		/// Set when DisposeContext runs before any context has arrived, so OnBuilderContextCreated
		/// cancels the late context instead of building items from it.
		/// </summary>
		bool shouldDisposeContext = false;
		IContextProvider createdContext = null;

		public FlowComponentEditorsMenuLoader( FlowComponent component )
		{
			if(component == null)
				throw new ArgumentNullException("component");

			this.component = new WeakReference(component);
		}


		public void LoadAsync()
		{
		    if (this.loading.HasValue) return;
		    this.loading = true;

		    FlowComponent component = this.component.IsAlive ? this.component.Target as FlowComponent : null;
            if (component == null)
            {
                if (this.ErrorLoadingItems != null)
                    this.ErrorLoadingItems.Send(this, new Exception("Flow component was disposed."));

                this.loading = false;
                return;
            }

            // Passing false leaves the mapping input and output nodes out of the context.
            ContextBuilder builder = new FlowComponentContextBuilder(component.FlowSessionId, component.FlowStepId, false);
            builder.ContextCreated += this.OnBuilderContextCreated;
            builder.CreateContext();
		}

        /// <summary>
        /// When the context is created.
        /// </summary>
		void OnBuilderContextCreated( object sender, EventArgs e )
		{
            // Callbacks outside an active load are ignored.
            if (this.loading == true){
            try {
                ContextBuilder builder = sender as ContextBuilder;
                if (builder == null)
                    return;

                // Unsubscribing here means this handler runs only once for this builder.
                builder.ContextCreated -= this.OnBuilderContextCreated;
                
                IContextProvider provider = null;
                // The provider is read and the dispose flag checked under the same lock
                // DisposeContext takes; if disposal was already asked for, the edit is cancelled
                // and no items are raised.
                lock(this.disposeContextLock){
                    provider = builder.Context;
                    if(this.shouldDisposeContext && provider != null){
                        provider.EditComplete(EditCompleteType.Cancel);
                        provider = null;
                    }
                }

                this.createdContext = provider;


                if (provider == null)
                    return;

                ObjectEditorInformation editors = provider.GetObjectEditors();
                ContextMenuItem[] items;

                if (editors != null && editors.Editors != null && editors.Editors.Length != 0){
                    items = editors.Editors
                        .Select(x => new ContextMenuItem(
                            x.Name,
                            "/welnotec.designer;component/flows/adorners/editor_icon.png",
                            this.EditorAction,
                            false
                        ){
                            Tag = new Tuple<IContextProvider, EditorInformation>(provider, x)
                        })
                        .ToArray();
                } else {
                    // An empty array still raises ItemsLoaded, so listeners learn the load ended
                    // with no editors.
                    items = new ContextMenuItem[0];
                }

                if (this.ItemsLoaded != null)
                    this.ItemsLoaded.Send(this, items);

            } catch(Exception ex){
                if (this.ErrorLoadingItems != null)
                    this.ErrorLoadingItems.Send(this, ex);
            }
               finally{ this.loading = false; }
            }
        }



		public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
		public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;

		void EditorAction( ContextMenuItem item )
		{
			try{
				var data = item.Tag as Tuple<IContextProvider, EditorInformation>;
				if(data == null)
					throw new InvalidOperationException("Editor information not found.");

				FlowComponent component = this.component.IsAlive ? this.component.Target as FlowComponent : null;
				if(component == null)
					throw new InvalidOperationException("Flow component was disposed.");

				// Runs the chosen editor with the provider stored in the item's tag and the
				// component's ISilverContext, with EditorCompleted as the completion callback.
				ObjectEditorHelper.Execute( data.Item2, component.GetProvidedStuff<ISilverContext>(), data.Item1, this.EditorCompleted );

			} catch(Exception ex){
				NorbeTix.UI.Controls.SilverErrorPopup.ShowException("Error executing object editor", string.Empty, ex);
			}
		}

		void EditorCompleted( IObjectEditor editor )
		{
			if(editor != null){
				// Unsubscribes, then cancels the edit on the editor's context once the editor
				// finishes.
				editor.Completed -= this.EditorCompleted;
				IContextProvider context = editor.ContextProvider;
				if(context != null)
					context.EditComplete( EditCompleteType.Cancel );
			}
		}

		internal void DisposeContext()
		{
			lock(this.disposeContextLock){
				this.component = null;
				// A context that has already been received is cancelled now; otherwise the flag is
				// set so the context is cancelled when it arrives.
				if(this.createdContext != null){
					this.createdContext.EditComplete(EditCompleteType.Cancel);
					this.createdContext = null;
				} else
					this.shouldDisposeContext = true;
			}
		}
	}
}
