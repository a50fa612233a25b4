using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Hints;
using DecisionsFramework.SL;
using Welnotec.Host.Views;

namespace Welnotec.Host.LocalServices
{
    /// <summary>
    /// Single instance shared by all hint layers. It holds the handler that decides whether a hint
    /// can show, plus the hints still waiting to show. Both are null after all hints are dismissed.
    /// </summary>
    public sealed class HintsService : ILocalHintsService
    {
        internal static readonly HintsService Instance = new HintsService();

        private IHintsHandler currentHandler = null;
        private List<AbstractHintData> currentHints = null;

        #region Constructor

        private HintsService()
        { }

        #endregion Constructor

        #region ILocalHintsService Members

        /// <summary>
        /// Hides all the open hints.
        /// </summary>
        /// <param name="openedLayer">The layer that was just opened that will cover the hints. If null,
        /// it is assumed the hints will be covered by blur and there is no reason to raise events.</param>
        public void HideHints(SilverLayer openedLayer = null)
        {
            // this will be raised by HintLayer.
            if (openedLayer is HintLayer)
                return;

            // find any/all hint layers and close them

            ISilverLayerManager manager = Application.Current.RootVisual as ISilverLayerManager;
            if (manager != null)
            {
                // ToArray copies the layers first, so removing them does not change the sequence
                // being enumerated.
                foreach (HintLayer hintLayer in manager.GetLayers(HintLayer.HintLayerId).OfType<HintLayer>().ToArray())
                    manager.RemoveLayer(hintLayer.Id);
            }
        }

        public void ShowHints(IHintsHandler handler)
        {
            // Getting hints calls the handler and may wait on the server, so a call on the UI
            // thread restarts itself on a background thread. Everything below runs off the UI
            // thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                Action<IHintsHandler> newProc = ShowHints;
                SilverDispatcher.StartSafeThread(newProc, handler);
                return;
            }

            HintsSearchResult result = handler.GetHints();

            this.currentHandler = handler;
            // Null Hints becomes an empty list, and then the refresh shows nothing.
            this.currentHints = (result.Hints ?? new AbstractHintData[0]).ToList();
            RefreshCurrentHints();
        }

        /// <summary>
        /// Refreshes the current hints. This will mark any old hints to be hidden and pick a
        /// new set of hints to show.
        /// 
        /// Synchronized to let one caller rebuild the current hint set at a time, since this
        /// is called asynchronously.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void RefreshCurrentHints()
        {
            // need the handler to determine if the hints should be shown
            if (this.currentHandler == null || this.currentHints == null || this.currentHints.Count == 0)
                return;

            // get the current frontmost hints
            IEnumerable<AbstractHintData> frontmostHints = HintUtilities.GetHintsToShow(this.currentHints);

            if (frontmostHints == null)
                frontmostHints = new AbstractHintData[0];

            List<AbstractHintData> hints = frontmostHints.ToList();

            // sort the remaining hints by order and show the first one that says it should be shown
            bool allOrdered = hints.All(h => h.HintOrder >= 0);

            // If any hint has a negative order, hints are tried one at a time in random order,
            // stopping at the first the handler shows. A rejected hint is dropped from
            // currentHints so later refreshes skip it.
            if (!allOrdered)
            {
                // no order -- use a random one!
                Random rand = new Random();
                while (hints.Count > 0)
                {
                    int index = rand.Next(hints.Count);
                    AbstractHintData hint = hints[index];
                    hints.RemoveAt(index);
                    bool hintShown = false;

                    // ShowHint touches controls, so it runs on the UI thread. hintShown is read
                    // right after Send returns.
                    SilverDispatcher.Send(() =>
                    {
                        // break out if we're successful
                        hintShown = (this.currentHandler.ShowHint(hint));
                    });
                    if (hintShown)
                        return;

                    if (this.currentHints.Contains(hint))
                        this.currentHints.Remove(hint);
                }
            }
            else
            {
                // some ordering -- use that!
                bool anyShownAtAll = false;
                // When every order is zero or more, every hint in the set is offered, so several
                // hints may show at once.
                foreach (AbstractHintData hint in hints)
                {
                    bool hintShown = false;
                    SilverDispatcher.Send(() =>
                    {
                        hintShown = (this.currentHandler.ShowHint(hint));
                    });
                    if (!hintShown && this.currentHints.Contains(hint))
                        this.currentHints.Remove(hint);
                    anyShownAtAll |= hintShown;
                }

                // Rejected hints are already gone from currentHints, so the recursive call picks a
                // new set. It stops once currentHints is empty, through the guard at the top.
                if (!anyShownAtAll)
                    RefreshCurrentHints();
            }
        }

        /// <summary>
        /// This method is called by the host service when hints are marked to be shown.
        /// </summary>
        /// <param name="target">The control to place the hint over. May be null if
        /// the screen-location hint is used.</param>
        /// <param name="hint">The hint to show.</param>
        public void ShowHint(UIElement target, AbstractHintData hint, Action cleanup = null)
        {
            // A null hint is ignored.
            if (hint == null)
                return;

            // find the manager on the control

            ISilverLayerManager manager = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<ISilverLayerManager>(target);

            // No layer manager is reachable yet, for example while the target is not loaded. The
            // hint and cleanup are parked on the element and tried again on Loaded.
            if (manager == null)
            {
                // if we don't find it, it's possible this is a data grid that
                // *obviously* has no manager on it. We need to delay until the grid is loaded

                if (target is FrameworkElement)
                {
                    FrameworkElement grid = (FrameworkElement)target;

                    HintLayer.SetHint(grid, hint);
                    if (cleanup != null)
                        HintLayer.SetCleanup(grid, cleanup);
                    // OnTargetElementLoaded removes this handler, so each parked hint is retried
                    // once per load.
                    grid.Loaded += OnTargetElementLoaded;
                }
            }
            else
            {
                // raise a new layer
                HintView hintView = new HintView(hint);
                HintLayer.SetStickTo(hintView, new GlobalRectangle(target));
                HintLayer layer = new HintLayer();
                layer.Content = hintView;
                if (cleanup != null)
                {
                    layer.AfterClose += (s, a) => { cleanup(); };
                }
                layer.Show();
            }
        }

        private void OnTargetElementLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                FrameworkElement fe = (FrameworkElement)sender;
                fe.Loaded -= OnTargetElementLoaded;

                AbstractHintData hint = HintLayer.GetHint(fe);

                if (hint != null)
                {
                    // prevent looping
                    fe.ClearValue(HintLayer.HintProperty);

                    Action cleanup = HintLayer.GetCleanup(fe);
                    if (cleanup != null)
                        fe.ClearValue(HintLayer.CleanupProperty);

                    ShowHint(fe, hint, cleanup);
                }
            }
        }

        #endregion ILocalHintsService Members

        #region Events

        /// <summary>
        /// Called after a hint layer closes. Once the last hint of its order is gone, the next set
        /// is picked. For example, with orders 1, 1 and 2, closing one hint of order 1 keeps the
        /// other; closing both refreshes.
        /// </summary>
        internal void HintLayerClosed(AbstractHintData hint)
        {
            if (this.currentHandler == null || this.currentHints == null)
                return;

            // The refresh takes the lock and waits on the UI thread, so it never runs on the
            // UI thread itself.
            if (SilverDispatcher.IsOnUIThread)
            {
                Action<AbstractHintData> newProc = HintLayerClosed;
                SilverDispatcher.StartSafeThread(newProc, hint);
                return;
            }

            int level = hint.HintOrder;
            this.currentHints.Remove(hint);

            // if we're out of hints on this level, refresh
            if (!this.currentHints.Any(h => h.HintOrder == level))
                RefreshCurrentHints();
        }

        /// <summary>
        /// A null or blank id means all hints were dismissed. Handler and hints are dropped so
        /// HintLayerClosed returns early for the layers closing next. Otherwise only matching hints
        /// leave the list.
        /// </summary>
        internal void HintsHidden(string hintId = null)
        {
            if (string.IsNullOrWhiteSpace(hintId))
            {
                this.currentHandler = null;
                this.currentHints = null;
                HideHints();
            }
            else if (currentHints != null)
            {
                currentHints.RemoveAll(ahd => ahd.HintID == hintId);
            }
        }

        #endregion Events
    }
}
