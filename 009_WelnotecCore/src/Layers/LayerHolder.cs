/*
 * Panel that stacks its visible layers on top of one another, each one given the whole arranged
 * area. Measuring reports the largest width and the largest height among those layers. Children
 * that are hidden or are not layers are skipped in both passes, because both passes go through the
 * enumerator.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;

#endregion

namespace Welnotec.Core.Layers {
    internal sealed class LayerHolder : Panel, IEnumerable<SilverLayer> {
        internal LayerHolder() {
            // A null background is not hit-testable, so clicks on empty areas fall through to what
            // lies beneath.
            Background = null;
        }

        protected override Size MeasureOverride(Size availableSize) {
            Size result = new Size(0, 0);

            foreach (SilverLayer silverLayer in this) {
                silverLayer.Measure(availableSize);

                // Example: layers wanting 300x100 and 200x400 give 300x400.
                result.Width = System.Math.Max(result.Width, silverLayer.DesiredSize.Width);
                result.Height = System.Math.Max(result.Height, silverLayer.DesiredSize.Height);
            }

            return result;
        }

        protected override Size ArrangeOverride(Size finalSize) {
            Rect layoutRect = new Rect(0, 0, finalSize.Width, finalSize.Height);

            foreach (var layer in this)
                layer.Arrange(layoutRect);

            return finalSize;
        }

        public IEnumerator<SilverLayer> GetEnumerator() {
            return Children.Where(ui => ui.Visibility == Visibility.Visible && ui is SilverLayer).Cast<SilverLayer>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
