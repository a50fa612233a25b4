/*
 * Shows the images stored in the page's folder and reloads them when folder notifications point at
 * that folder. Outside design mode, Initialize reads the folder id from the PageContext and starts
 * InitializeRuntime on a worker thread. That method calls the image service and sends the
 * resulting array to DisplayImages, or any exception to ShowError, through SilverDispatcher.Send.
 * A lazily built thread pool is exposed inside the assembly and stopped when the view is disposed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;
using DecisionsFramework.ServiceLayer.Services.Image;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Folder;
using ThreadPool = Welnotec.Core.Workers.ThreadPool;

namespace Welnotec.Components.Page.ImageFolder
{
    public sealed partial class ImageFolderViewer : SilverFormComponentBase
    {
        /// <summary>
        /// Created on first read of ImageLoadingPool; UIDispose stops it and sets it back to null.
        /// </summary>
        IThreadPool imageLoadingPool = null;
        /// <summary>
        /// Comes from the PageContext; stays null when no context is provided, in which case no
        /// load starts but the folder listeners are still added.
        /// </summary>
        string folderId = null;

        public ImageFolderViewer()
        {
            InitializeComponent();
        }

        public override void Initialize()
        {
            base.Initialize();

            if (!this.IsInDesignMode)
            {
                var context = this.GetProvidedStuff<PageContext>();
                if (context != null)
                {
                    this.folderId = context.FolderId;
                    // The load is started on a separate thread because InitializeRuntime refuses
                    // to run on the UI thread.
                    SilverDispatcher.StartThread<string>(this.InitializeRuntime, this.folderId);
                }

                this.SubscribeToNotificationBusEvents();
            }
        }

        private void InitializeRuntime(string folderId)
        {
            // Enforces that callers start this method on a worker thread, as Initialize and both
            // folder listeners do.
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called from the UI thread.");

            var imageService = new ImageServiceClient();
            ImageDocument[] images = null;
            try
            {
                images = imageService.GetStoredImages(SilverServices.Context, folderId);
                // Results return to the UI thread through Send; any failure in the service call is
                // turned into an error display instead of propagating.
                SilverDispatcher.Send<ImageDocument[]>(this.DisplayImages, images);
            }
            catch (Exception ex)
            {
                SilverDispatcher.Send<Exception>(this.ShowError, ex);
            }
        }

        /// <summary>
        /// Re-posts itself when called off the UI thread, so callers on either side can use it.
        /// Each call replaces every existing view, and a null array just empties the panel and
        /// hides the error.
        /// </summary>
        private void DisplayImages(params ImageDocument[] documents)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<ImageDocument[]>(this.DisplayImages, documents); 
                return;
            }

            this.errorContainer.Visibility = Visibility.Collapsed;
            this.LayoutRoot.Children.Clear();

            foreach (var doc in documents ?? new ImageDocument[0])
                this.LayoutRoot.Children.Add(new ImageDocumentView(doc));
        }

        private void ShowError(Exception ex)
        {
            this.errorTextBlock.Text = ex.Message;
            this.errorContainer.Visibility = Visibility.Visible;
        }

        internal IThreadPool ImageLoadingPool
        {
            get
            {
                if (imageLoadingPool == null)
                {
                    // A small pool of one to two workers, made only when something first asks for
                    // it.
                    imageLoadingPool = new ThreadPool()
                    {
                        MinWorkers = 1,
                        MaxWorkers = 2,
                    };
                }

                return imageLoadingPool;
            }
        }

        protected override void UIDispose(bool disposing)
        {
            base.UIDispose(disposing);
            if (imageLoadingPool != null)
            {
                imageLoadingPool.Stop();
                // Clearing the field means a later read of ImageLoadingPool builds a new pool
                // instead of returning the stopped one.
                imageLoadingPool = null;
            }
        }

        private void SubscribeToNotificationBusEvents()
        {
            this.AddListener<FolderEntitiesChangedMessage>(NorbeTix.UI.LocalServices.KnownNotificationBuses.FolderNotificationBus, this.OnFolderEntitiesChanged);
            this.AddListener<FolderChangedMessage>(NorbeTix.UI.LocalServices.KnownNotificationBuses.FolderNotificationBus, this.OnFolderChanged);
        }

        private void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            // A null EntityIds list is treated as empty, so the message is then judged only by its
            // FolderId.
            if ((message.EntityIds ?? new string[0]).Contains(this.folderId))
                return; //We are the sender

            if (message.FolderId == this.folderId)
                SilverDispatcher.StartThread<string>(this.InitializeRuntime, this.folderId);
        }

        private void OnFolderChanged(FolderChangedMessage message)
        {
            // Blank folder ids are dropped before the comparison, so they never trigger a reload.
            if (string.IsNullOrWhiteSpace(message.FolderId))
                return;

            if (message.FolderId == this.folderId)
                SilverDispatcher.StartThread<string>(this.InitializeRuntime, this.folderId);
        }
    }
}
