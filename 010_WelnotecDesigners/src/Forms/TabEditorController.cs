/*
 * Puts a clickable badge over each component of a form surface through an adorner layer and turns
 * the user's clicks into new TabOrder values. The map filled in the constructor is the only route
 * from a clicked badge back to its component, and Dispose walks the same map to unhook and remove
 * every badge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms
{
    /// <summary>
    /// Tab edit mode of the form designer: every component of the surface gets a badge with its
    /// tab index; clicking badges in turn gives the components the tab indexes 0, 1, 2... in that
    /// order. Dispose removes the badges and ends the mode.
    /// </summary>
    public sealed class TabEditorController : IDisposable
    {
        private readonly IAdornerLayer layer;
        /// <summary>
        /// Keyed by the badge itself, so the click handler can find the component from the event
        /// sender.
        /// </summary>
        private readonly Dictionary<Border, SilverFormComponentBase> badges = new Dictionary<Border, SilverFormComponentBase>();
        /// <summary>
        /// Only ever grows: clicking A, then B, then A again gives A 0, B 1 and then A 2.
        /// </summary>
        private int nextTabIndex = 0;

        public TabEditorController(SilverFormSurfaceBase surface, IAdornerLayer layer)
        {
            if (surface == null)
                throw new ArgumentNullException("surface");
            if (layer == null)
                throw new ArgumentNullException("layer");

            this.layer = layer;
            // The root container is left out, so it gets no badge and its tab order is never
            // changed here.
            foreach (SilverFormComponentBase component in surface.GetComponents().OfType<SilverFormComponentBase>().Where(c => c != surface.RootContainer))
            {
                Border badge = new Border
                {
                    Background = new SolidColorBrush(Colors.DodgerBlue),
                    CornerRadius = new CornerRadius(3),
                    Padding = new Thickness(3, 0, 3, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Cursor = Cursors.Hand,
                    Child = new TextBlock { Foreground = new SolidColorBrush(Colors.White), Text = component.TabOrder.ToString() }
                };
                badge.MouseLeftButtonDown += OnBadgeClick;
                badges[badge] = component;
                layer.EnsureAdorner(component, badge, 0, 0);
            }
        }

        private void OnBadgeClick(object sender, MouseButtonEventArgs e)
        {
            Border badge = (Border)sender;
            SilverFormComponentBase component;
            // Clicks from a border that is not in the map are ignored.
            if (!badges.TryGetValue(badge, out component))
                return;

            component.TabOrder = nextTabIndex++;
            ((TextBlock)badge.Child).Text = component.TabOrder.ToString();
            // Green marks badges numbered in this session; unclicked badges stay blue and their
            // components keep their earlier TabOrder.
            badge.Background = new SolidColorBrush(Colors.SeaGreen);
            e.Handled = true;
        }

        public void Dispose()
        {
            foreach (Border badge in badges.Keys)
            {
                badge.MouseLeftButtonDown -= OnBadgeClick;
                layer.RemoveAdorner(badge);
            }
            // Clearing the map makes a second Dispose do nothing.
            badges.Clear();
        }
    }
}
