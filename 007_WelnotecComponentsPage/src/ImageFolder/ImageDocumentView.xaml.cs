/*
 * Displays one image document as a tile whose label is the file name without its last extension,
 * and loads the picture through the image-loading pool of the enclosing ImageFolderViewer once the
 * tile is loaded. A right-click opens a context menu only when the press and release happen at the
 * same point. That menu starts with a placeholder item that is given this view, which implements
 * IContextMenuItemsLoader. LoadAsync fetches the action headers off the UI thread, builds the menu
 * items on the UI thread, and reports the result through ItemsLoaded or ErrorLoadingItems.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer.Services.Image;
using NorbeTix.UI.Providers;
using NorbeTix.UI;
using DecisionsFramework.SL;

namespace Welnotec.Components.Page.ImageFolder
{
	public partial class ImageDocumentView : ContentControl, IContextMenuItemsLoader
	{
		#region Fields (2) 

		/// <summary>
		/// Set once in the constructor and never null afterwards; its ImageId and FolderId feed
		/// both the menu actions and the image load.
		/// </summary>
		private ImageDocument document = null;

		// need to save the right click position to display the context menu
		// this is due to the context menu refresh of its actions
		private GlobalPoint rightButtonDownLocation = null;

		#endregion Fields 
		
		#region Constructors (1) 

		public ImageDocumentView(ImageDocument image)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			document = image;

			InitializeComponent();
			// Only the text after the last dot is cut, so "scan.v1.png" shows as "scan.v1", a name
			// with no dot is shown whole, and a name such as ".png" gives an empty label.
			label.Text = image.Name.Contains(".") ? image.Name.Substring(0, image.Name.LastIndexOf('.')) : image.Name;
			Loaded += new RoutedEventHandler(OnLoaded);
			LayoutRoot.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnMouseRightButtonDown);
			LayoutRoot.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(OnMouseRightButtonUp);
		}

		/// <summary>
		/// The menu opens only when the press and release positions match exactly, so any movement
		/// between them cancels it.
		/// </summary>
		void OnMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (rightButtonDownLocation == null)
				return;

			Point downPoint = rightButtonDownLocation.GetPoint(this);
			// Clearing the point means a release with no press recorded on this control returns
			// early.
			rightButtonDownLocation = null;
			Point currPoint = e.GetPosition(this);

			if (downPoint.X != currPoint.X || downPoint.Y != currPoint.Y)
				return;

			ContextMenuView menu = new ContextMenuView(
				new ContextMenuItem[]
				{
					new ContextMenuPlaceholderItem(this, "loading actions...")
				}
			);
			menu.AutoCloseMenu = true;
			menu.AutoHideMenu = true;
			menu.Highlighted = true;
			menu.ShowAtRight(this);
		}

		void OnMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// The event args are stored as a GlobalPoint, so the press position can be read later
			// relative to this control with GetPoint.
			rightButtonDownLocation = e;
		}

		public void LoadAsync()
		{
			// When called on the UI thread, the method starts itself again on a new thread and
			// returns, so the service call below never runs on the UI thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(LoadAsync);
				return;
			}

            try
            {
                var _actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context,
                    ActionServiceClient.ContextMenuItemTypes,
                    typeof(ImageDocument).FullName, document.ImageId);

				ContextMenuItem[] items = null;
				// The action headers are turned into menu items on the UI thread, using the
				// image's ImageId and FolderId as the entity and folder.
				SilverDispatcher.Send((_actions1, i) => items = ContextMenuItemsBuilder.BuildActions(_actions1, typeof(ImageDocument).FullName, i.ImageId, i.FolderId), _actions, document);
				// If nothing has subscribed, the built items are dropped.
				if (ItemsLoaded != null)
					SilverDispatcher.Send(ItemsLoaded, this, items);
			}
			catch (Exception ex)
			{
				// Any exception from the fetch or the build goes to ErrorLoadingItems, and it is
				// dropped if nothing has subscribed.
				if (ErrorLoadingItems != null)
					SilverDispatcher.Send(ErrorLoadingItems, this, ex);
			}
		}

		public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
		public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;

		#endregion Constructors 
		#region Event Handlers (1) 

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing means the image is queued only once, even if Loaded fires again when
			// the control is re-attached.
			Loaded -= new RoutedEventHandler(OnLoaded);
			// If no ImageFolderViewer is provided, the image is never loaded.
			ImageFolderViewer ifv = this.GetProvidedStuff<ImageFolderViewer>();
			if (ifv != null)
			{
				ifv.ImageLoadingPool.RunAsync(LoadImage);
			}
		}

		#endregion Event Handlers 
		void LoadImage()
		{
			image.SetSourceFromStoredImage(document == null ? string.Empty : document.ImageId);
		}
	}
}
