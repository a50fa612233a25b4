/*
 * Shows a floating layer attached to a given element and closes it when the user clicks anywhere
 * outside it. A mouse handler on the application root visual is added on construction and removed
 * when the layer closes. Both Show overloads build an attached layout around the target element,
 * set the content alignment, then open the layer.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NorbeTix.UI;
using NorbeTix.UI.Controls.Layers;
using Welnotec.Controls.Helpers;

namespace Welnotec.Components.Page.ServiceCatalog
{
    public class ServiceCatalogActionLayer : SilverLayer
    {
        public ServiceCatalogActionLayer()
        {
            // Passing true makes the handler run even for clicks that other controls have already
            // marked handled, so no outside click is missed.
            Application.Current.RootVisual.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnSurfaceMouseClick), true);
            Closing += ServiceCatalogActionLayer_Closing;
        }

        private void ServiceCatalogActionLayer_Closing(object sender, SilverLayerCancelableEventArgs args)
        {
            // A new delegate to the same instance method compares equal, so this detaches the
            // handler added in the constructor.
            Application.Current.RootVisual.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnSurfaceMouseClick));
        }

        public void Show(FrameworkElement stickTo)
        {
            LayoutStrategy = new AttachedLayoutStrategy(
                new GlobalRectangle(stickTo),
                700,
                17,
                Double.NaN,
                Double.NaN,
                false,
                false
                );
            Content.VerticalAlignment = VerticalAlignment.Top;
            Content.HorizontalAlignment = HorizontalAlignment.Right;
            Show();
        }

        public void Show(FrameworkElement stickTo, double offsetLeft, double offsetTop, double offsetRight, double offsetBottom, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment)
        {
            LayoutStrategy = new AttachedLayoutStrategy(
                new GlobalRectangle(stickTo),
                offsetLeft,
                offsetTop,
                offsetRight,
                offsetBottom,
                false,
                false
                );
            Content.VerticalAlignment = verticalAlignment;
            Content.HorizontalAlignment = horizontalAlignment;
            Show();
        }

        protected void OnSurfaceMouseClick(object sender, MouseButtonEventArgs args)
        {
            if (!ControlTreeHelper.IsInControlTree(this, args.OriginalSource as UIElement))
                Close();
        }
    }
}
