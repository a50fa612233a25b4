/*
 * Wraps a picker search as a tree node whose children are the search results, which are loaded
 * once, off the UI thread. Initialize queues InitializeAsync on the thread pool. InitializeAsync
 * calls the search model with the stored filter, stores the result, sets the state flag and raises
 * Initialized; if the search throws, it raises InitializeError instead. Both events are raised on
 * the Silverlight UI thread. Until the search succeeds, Nodes returns an empty array, and the node
 * serves as its own child tree model through Children.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading;
using DecisionsFramework.SL;
using NorbeTix.UI.Tree;

namespace Welnotec.Editors.Pickers
{
    internal sealed class SearchResultsTreeModel : ISilverNodeModel, ISilverTreeAsyncModel
    {
        #region Fields

        private IPickerSearchModel searchModel;
        private string searchFilter;

        /// <summary>
        /// Three states: null means Initialize has not been called, false means the search has been
        /// queued or has failed, and true means results are stored. After a failure the flag stays
        /// false, so a later Initialize call does not queue another search.
        /// </summary>
        private bool? initialized;
        /// <summary>
        /// Filled by the worker thread and exposed through Nodes only once initialized is true.
        /// </summary>
        private ISilverNodeModel[] nodes = null;

        /// <summary>
        /// Backing delegates for the two events, changed only through the compare-exchange loops in
        /// the accessors.
        /// </summary>
        private EventHandler eventInitialized;
        private EventHandler<SilverTreeAsyncModelErrorArgs> eventError;

        #endregion
        #region Constructors

        /// <summary>
        /// Both arguments are required, and an empty filter is rejected with ArgumentNullException
        /// just like a null one.
        /// </summary>
        public SearchResultsTreeModel(IPickerSearchModel searchModel, string filter)
        {
            if (searchModel == null)
                throw new ArgumentNullException("searchModel");
            if (String.IsNullOrEmpty(filter))
                throw new ArgumentNullException("filter");

            this.searchModel = searchModel;
            this.searchFilter = filter;
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Asynchronously initializes data
        /// </summary>
        public void Initialize()
        {
            // Any non-null state means a search was already queued, so repeated calls are ignored.
            if (initialized != null)
                return;

            // Set before queueing so that a second call made while the worker is still running
            // also returns early.
            initialized = false;

            ThreadPool.QueueUserWorkItem(InitializeAsync);
        }

        #endregion
        #region Events & event emitters

        /// <summary>
        /// Fired after data is initialized
        /// </summary>
        public event EventHandler Initialized
        {
            add
            {
                // Lock-free subscribe: combine the value with a snapshot and swap it in only if
                // the field still holds that snapshot. If another thread changed the field in the
                // meantime, CompareExchange returns the newer value and the loop retries with it.
                EventHandler handler = eventInitialized;
                EventHandler comparand;

                do
                {
                    comparand = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref eventInitialized, newHandler, comparand);
                } while (handler != comparand);
            }
            remove
            {
                // Same retry loop as add, but it removes the handler from the latest snapshot.
                EventHandler handler = eventInitialized;
                EventHandler comparand;

                do
                {
                    comparand = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref eventInitialized, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// Fired if there is an error accessing data
        /// </summary>
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError
        {
            add
            {
                // Same compare-exchange pattern as Initialized, applied to the error delegate.
                EventHandler<SilverTreeAsyncModelErrorArgs> handler = eventError;
                EventHandler<SilverTreeAsyncModelErrorArgs> comparand;

                do
                {
                    comparand = handler;
                    EventHandler<SilverTreeAsyncModelErrorArgs> newHandler = (EventHandler<SilverTreeAsyncModelErrorArgs>)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<SilverTreeAsyncModelErrorArgs>>(ref eventError, newHandler, comparand);
                } while (handler != comparand);
            }
            remove
            {
                EventHandler<SilverTreeAsyncModelErrorArgs> handler = eventError;
                EventHandler<SilverTreeAsyncModelErrorArgs> comparand;

                do
                {
                    comparand = handler;
                    EventHandler<SilverTreeAsyncModelErrorArgs> newHandler = (EventHandler<SilverTreeAsyncModelErrorArgs>)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler<SilverTreeAsyncModelErrorArgs>>(ref eventError, newHandler, comparand);
                } while (handler != comparand);
            }
        }

        private void OnInitialized()
        {
            // Make sure we're on Silverlight's UI thread
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Re-enters this method on the UI thread, where the check passes and the handlers
                // are invoked; the worker's own call then returns without raising the event.
                SilverDispatcher.Send(OnInitialized);
                return;
            }

            if (eventInitialized != null)
                eventInitialized(this, EventArgs.Empty);
        }

        private void OnInitializeError(Exception ex)
        {
            // Make sure we're on Silverlight's UI thread
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Passes the exception along so the UI-thread call can wrap it in
                // SilverTreeAsyncModelErrorArgs.
                SilverDispatcher.Send<Exception>(OnInitializeError, ex);
                return;
            }

            if (eventError != null)
                eventError(this, new SilverTreeAsyncModelErrorArgs(ex));
        }

        #endregion
        #region Public props

        public bool IsInitialized
        {
            get
            {
                // Both null (not started) and false (pending or failed) report false here.
                return initialized ?? false;
            }
        }

        /// <summary>
        /// Giving can provide its own list of nodes or [recommended] nodes can implement ISilverTreeModel and return list of children
        /// </summary>
        public ISilverNodeModel[] Nodes
        {
            get
            {
                // Yields the stored results only when initialized is true. Otherwise, or if the
                // search returned null, callers get a new empty array, so Nodes is never null.
                return (initialized ?? false ? nodes : null) ?? new ISilverNodeModel[0];
            }
        }

        /// <summary>
        /// Node label to display
        /// </summary>
        public string Label
        {
            get { return "Search Results"; }
        }

        /// <summary>
        /// Optional node icon to display (can be null) - the string is a relative path to the image inside the current workspace directory
        /// </summary>
        public string ImageURI
        {
            get { return String.Empty; }
        }

        private ISilverNodeModel parentNode;
        public ISilverNodeModel ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

        /// <summary>
        /// Optional list of child nodes
        /// </summary>
        public ISilverTreeModel Children { get { return this; } }

        public bool IsSelectable
        {
            get { return true; }
        }

        public System.Windows.Style Style
        {
            get { return null; }
        }

        public System.Windows.Style LeafStyle
        {
            get { return null; }
        }

        public string StyleThemeKey
        {
            get { return String.Empty; }
        }

        public string LeafStyleThemeKey
        {
            get { return String.Empty; }
        }

        public string NodeIconStyleKey
        {
            get { return String.Empty; }
        }

        public bool ShowCheckBox
        {
            get { return false; }
        }

        #endregion
        #region Implementation

        private void InitializeAsync(object ignoreMe)
        {
            try
            {
                // Runs on a thread-pool thread; a throw here skips the flag and the Initialized
                // event and goes straight to the error path.
                nodes = searchModel.Search(searchFilter);

                // Results are stored before the flag is set, and the flag is set before handlers
                // are raised, so a handler that reads Nodes finds the results.
                initialized = true;
                OnInitialized();
            }
            catch (Exception ex)
            {
                // initialized stays false on this path, which leaves Nodes empty.
                OnInitializeError(ex);
            }
        }

        #endregion
    }
}
