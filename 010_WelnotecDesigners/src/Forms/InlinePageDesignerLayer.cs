/*
 * Hosts an InlinePageDesigner as a layer that fills all of its space and hands out named adorner
 * layers stacked over it. The layer sets itself as its own layout strategy, so ArrangeContent
 * decides where the content goes. Adorner layers are kept by id in a dictionary, one per id, and
 * each is also added as a child. When the layer closes, it disposes its content.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms
{
    public class InlinePageDesignerLayer : SilverLayer, ISilverLayerLayoutStrategy, IAdornerLayerProvider
    {
        /// <summary>
        /// One adorner layer per id; the same instance is both stored here and held in Children.
        /// </summary>
        private Dictionary<String, IAdornerLayer> adornerlayers = new Dictionary<String, IAdornerLayer>();

        public InlinePageDesignerLayer(InlinePageDesigner designer)
        {
            Content = designer;
            // Registers this instance as the layout strategy, so the base class calls
            // ArrangeContent below.
            base.LayoutStrategy = this;
        }

        /// <summary>
        /// Places the content over the full final size at origin (0,0) and returns that same rect.
        /// </summary>
        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            Rect arrangeRect = new Rect(0, 0, finalSize.Width, finalSize.Height);
            content.Arrange(arrangeRect);

            return arrangeRect;
        }

        #region IAdornerLayerProvider Implementation

        /// <summary>
        /// Returns the existing layer for the id if it is a T or derives from T, and throws if that
        /// id holds another type. Otherwise it creates a stretched T, records it, and adds it to
        /// Children.
        /// </summary>
        public T CreateAdornerLayer<T>(String id)
            where T : FrameworkElement, IAdornerLayer, new()
        {
            if (adornerlayers.ContainsKey(id))
            {
                IAdornerLayer layer = adornerlayers[id];

                if (layer is T)
                    return (T)layer;
                else
                    throw new InvalidOperationException("Adorner layer already exists and has a different type.");
            }
            else
            {
                T layer = new T() { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                adornerlayers[id] = layer;
                Children.Add(layer);
                return layer;
            }
        }
        /// <summary>
        /// Goes through CreateAdornerLayer, so asking for an unknown id creates a default
        /// AdornerLayer instead of returning null.
        /// </summary>
        public IAdornerLayer GetAdornerLayer(String id)
        {
            return CreateAdornerLayer<NorbeTix.UI.Adorners.AdornerLayer>(id);
        }

        #endregion

        /// <summary>
        /// Disposes the content, set to the designer in the constructor, after the base close
        /// handling has run.
        /// </summary>
        protected override void OnAfterClose()
        {
            base.OnAfterClose();

            ((IDisposable)Content).Dispose();
        }
    }
}
