/*
 * Shows one hint in a layer of its own and keeps that hint pinned to a target on screen. Attached
 * properties carry the data: the target rectangle sits on the HintView, and the hint and cleanup
 * action are parked on a target element that has not loaded yet. After every layout pass the layer
 * forces one more arrange, so HintsLayoutStrategy can place the view next to the target's current
 * rectangle. Hide and HideAll call the hints service off the UI thread, update HintsService state,
 * then close the layer. Closing reports the hint back to HintsService.
 */
using System;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework.Design.Hints;
using DecisionsFramework.SL;
using Welnotec.Host.Views;

namespace Welnotec.Host.LocalServices
{
    /// <summary>
    /// A layer used to display a hint.
    /// </summary>
    internal sealed class HintLayer : SilverLayer
    {
        #region Attached Properties

        /// <summary>
        /// Registered with HintView as owner; the getter and setter ignore any other target type.
        /// </summary>
        internal static DependencyProperty StickToProperty = DependencyProperty.RegisterAttached(
            "StickTo",
            typeof(GlobalRectangle),
            typeof(HintView),
            null);

        /// <summary>
        /// Returns null for non-HintView targets or when no rectangle was set.
        /// </summary>
        internal static GlobalRectangle GetStickTo(DependencyObject target)
        {
            if (target is HintView)
                return (target.GetValue(StickToProperty) as GlobalRectangle);
            return null;
        }

        internal static void SetStickTo(DependencyObject target, GlobalRectangle value)
        {
            if (target is HintView)
                target.SetValue(StickToProperty, value);
        }

        /// <summary>
        /// Holds a hint waiting for its target element to load; non-UIElement targets read as null
        /// and writes to them are dropped.
        /// </summary>
        internal static DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
            "Hint",
            typeof(AbstractHintData),
            typeof(UIElement),
            null);

        internal static AbstractHintData GetHint(DependencyObject target)
        {
            if (target is UIElement)
                return (target.GetValue(HintProperty) as AbstractHintData);
            return null;
        }

        internal static void SetHint(DependencyObject target, AbstractHintData value)
        {
            if (target is UIElement)
                target.SetValue(HintProperty, value);
        }

        /// <summary>
        /// Cleanup action stored next to a pending hint, so it can be moved to the layer once the
        /// element loads.
        /// </summary>
        internal static DependencyProperty CleanupProperty = DependencyProperty.RegisterAttached(
            "Cleanup",
            typeof(Action),
            typeof(UIElement),
            null);

        internal static Action GetCleanup(DependencyObject target)
        {
            if (target is UIElement)
                return (target.GetValue(CleanupProperty) as Action);
            return null;
        }

        internal static void SetCleanup(DependencyObject target, Action value)
        {
            if (target is UIElement)
                target.SetValue(CleanupProperty, value);
        }
        #endregion Attached Properties

        /// <summary>
        /// Alternates on each LayoutUpdated so that only every other event requests a new arrange.
        /// </summary>
        private bool updating;

        public HintLayer()
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            Background = null;
            AutoClose = false;
            ShowOverlay = false;

            // Groups every hint layer under one id, so HintsService.HideHints can find them all
            // and remove them.
            LayerGroupId = HintLayerId;
            LayoutStrategy = new HintsLayoutStrategy(this);
            this.LayoutUpdated += OnLayoutUpdated;
        }

        public const string HintLayerId = "HINTS";

        /// <summary>
        /// On the first event after a layout, the flag is set and an arrange is requested. The
        /// layout that follows raises the event again, which only clears the flag, so the cycle
        /// stops there instead of looping. The extra arrange re-runs ArrangeContent against where
        /// the target is now.
        /// </summary>
        public void OnLayoutUpdated(object sender, System.EventArgs e)
        {
            if (updating)
            {
                updating = false;
            }
            else
            {
                updating = true;
                this.InvalidateArrange();
            }
        }

        #region Events

        /// <summary>
        /// Does nothing when the content is not a HintView.
        /// </summary>
        internal void Hide()
        {
            HintView hintView = Content as HintView;

            if (hintView != null)
            {
                Hide(hintView.HintId);
            }
        }


        /// <summary>
        /// Called on the UI thread, it restarts itself on a background thread and returns, so the
        /// service call runs away from the UI. HintsHidden drops the id from the current hints
        /// before the layer closes. When OnAfterClose then reports the hint, that hint is already
        /// gone from the list.
        /// </summary>
        internal void Hide(string hintId)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string>(Hide, hintId);
                return;
            }

            HintsServiceClient client = new HintsServiceClient();
            client.HideHint(SilverServices.Context, hintId);
            
            SilverDispatcher.Send<string>(HintsService.Instance.HintsHidden, hintId);
            
            SilverDispatcher.Send(Close);
        }

        /// <summary>
        /// HintsHidden(null) clears the handler and the hint list and removes every hint layer
        /// before Close runs. HintLayerClosed then returns early, so no replacement hint is shown.
        /// </summary>
        internal void HideAll()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(HideAll);
                return;
            }

            HintsServiceClient client = new HintsServiceClient();
            client.HideAllHints(SilverServices.Context);

            SilverDispatcher.Send<string>(HintsService.Instance.HintsHidden, null);

            SilverDispatcher.Send(Close);
        }

        /// <summary>
        /// Tells the service which hint closed so it can remove it and, if that level is now empty,
        /// pick the next hints.
        /// </summary>
        protected override void OnAfterClose()
        {
            base.OnAfterClose();

            HintView hintView = Content as HintView;
            if (hintView != null)
            {
                HintsService.Instance.HintLayerClosed(hintView.Hint);
            }
        }
        #endregion Events
    }

    /// <summary>
    /// A layout strategy for the <see cref="HintLayer" />.
    /// </summary>
    internal sealed class HintsLayoutStrategy : ISilverLayerLayoutStrategy
    {
        /// <summary>
        /// Layer whose coordinate space the target rectangle is measured in.
        /// </summary>
        private HintLayer layer;

        public HintsLayoutStrategy(HintLayer layer)
        {
            if (layer == null)
                throw new ArgumentNullException("layer");

            this.layer = layer;
        }

        /// <summary>
        /// Places the hint just below the target's horizontal centre. Example: target X=250, W=40,
        /// Y=50, H=30 gives (265, 70). If the right edge passes finalSize.Width, X moves left by
        /// the width minus 10. With a desired width of 200 and a limit of 400, X becomes 75 and the
        /// right edge lands at 275, 5 past the centre of 270. If the bottom passes the limit, the
        /// hint sits above, ending one third down the target (Y=60 here).
        /// </summary>
        public System.Windows.Rect ArrangeContent(System.Windows.FrameworkElement content, System.Windows.Size finalSize)
        {
            // Anything other than a HintView is hidden and gets no space.
            if (!(content is HintView))
            {
                // this ain't right. Cancel layout!
                content.Visibility = Visibility.Collapsed;
                return Rect.Empty;
            }
            HintView hint = (HintView)content;

            GlobalRectangle stickTo = HintLayer.GetStickTo(hint);

            if (stickTo == null)
            {
                // ditto!
                hint.Visibility = Visibility.Collapsed;
                return Rect.Empty;
            }
            Rect targetRect = stickTo.GetRect(layer);

            // An empty rectangle closes the layer. The close is sent to the UI thread from a
            // separate thread instead of being called inside this arrange.
            if (targetRect.IsEmpty)
            {
                // the target is gone! Close the hint.
                content.Visibility = Visibility.Collapsed;
                SilverDispatcher.StartSafeThread(
                    () =>
                    {
                        SilverDispatcher.Send(layer.Close);
                    });
                return Rect.Empty;
            }

            Rect hintRect = new Rect(
                (targetRect.X + (targetRect.Width / 2d) - 5d),
                (targetRect.Y + ((targetRect.Height / 3d) * 2d)),
                hint.DesiredSize.Width,
                hint.DesiredSize.Height);

            bool isUp = true;
            bool isLeft = true;

            if (hintRect.Right > finalSize.Width)
            {
                isLeft = false;
                hintRect.X -= (hint.DesiredSize.Width - 10d);
            }
            if (hintRect.Bottom > finalSize.Height)
            {
                isUp = false;
                hintRect.Y = (targetRect.Y + (targetRect.Height / 3d) - hint.DesiredSize.Height);
            }

            // The arrow flags follow whichever flips were applied above.
            hint.Arrange(hintRect);
            hint.UpdateArrow(isUp, isLeft);

            return hintRect;
        }
    }
}
