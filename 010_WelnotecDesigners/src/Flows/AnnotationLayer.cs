/*
 * A WPF panel that holds one view for each flow annotation and lays them out over the designer.
 * AddAnnotation, AddOrUpdateAnnotation and RemoveAnnotation turn FlowAnnotation objects into view
 * children, look them up by Id, and raise the matching Added, Updated or Removed event. After the
 * first Loaded, a left-click handler on the enclosing StretchContainer hit-tests the visible
 * views, topmost first, and passes the hit view to FlowDesignerContent.SetAdornedComponent.
 * Measure reports the extent of the furthest annotation edge, and each view then positions itself
 * inside the full panel rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DecisionsFramework.Design.Flow.Annotations;
using Welnotec.Designers.Flows.AnnotationViews;
using DecisionsFramework.Design.Flow;

using NorbeTix.UI.Controls;
using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Flows
{
    public sealed class AnnotationLayer : Panel
    {
        #region Events
        #region AnnotationAdded
        /// <summary>
        /// Backing delegate for AnnotationAdded; the layer raises the event by null-checking and
        /// invoking this field directly.
        /// </summary>
        System.Action<FlowAnnotation> _AnnotationAdded;
        internal event System.Action<FlowAnnotation> AnnotationAdded
        {
            // Lock-free subscribe: reads the current delegate, builds the combined one, and stores
            // it only if the field still holds what was read; otherwise it retries, so concurrent
            // subscribers never overwrite each other.
            add
            {
                System.Action<FlowAnnotation> handler;
                do
                {
                    handler = _AnnotationAdded;
                    var newHandler = (System.Action<FlowAnnotation>)System.Delegate.Combine(handler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _AnnotationAdded, newHandler, handler) == handler)
                    {
                        break;
                    }
                }
                while (true);
            }
            // Mirrors add: Delegate.Remove on a snapshot, committed by compare-exchange and
            // retried if the field changed in between.
            remove
            {
                System.Action<FlowAnnotation> handler;
                do
                {
                    handler = _AnnotationAdded;
                    var newHandler = (System.Action<FlowAnnotation>)System.Delegate.Remove(handler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _AnnotationAdded, newHandler, handler) == handler)
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        #endregion
        #region AnnotationRemoved
        System.Action<FlowAnnotation> _AnnotationRemoved;
        /// <summary>
        /// Same compare-exchange add/remove pattern as AnnotationAdded, raised from
        /// RemoveAnnotation just before a view leaves Children.
        /// </summary>
        internal event System.Action<FlowAnnotation> AnnotationRemoved
        {
            add
            {
                System.Action<FlowAnnotation> handler;
                do
                {
                    handler = _AnnotationRemoved;
                    var newHandler = (System.Action<FlowAnnotation>)System.Delegate.Combine(handler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _AnnotationRemoved, newHandler, handler) == handler)
                    {
                        break;
                    }
                }
                while (true);
            }
            remove
            {
                System.Action<FlowAnnotation> handler;
                do
                {
                    handler = _AnnotationRemoved;
                    var newHandler = (System.Action<FlowAnnotation>)System.Delegate.Remove(handler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _AnnotationRemoved, newHandler, handler) == handler)
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        #endregion
        #region AnnotationUpdated
        System.Action<FlowAnnotation> _AnnotationUpdated;
        /// <summary>
        /// Same pattern again, raised by AddOrUpdateAnnotation only when an existing view was
        /// updated rather than added.
        /// </summary>
        internal event System.Action<FlowAnnotation> AnnotationUpdated
        {
            add
            {
                System.Action<FlowAnnotation> handler;
                do
                {
                    handler = _AnnotationUpdated;
                    var newHandler = (System.Action<FlowAnnotation>)System.Delegate.Combine(handler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _AnnotationUpdated, newHandler, handler) == handler)
                    {
                        break;
                    }
                }
                while (true);
            }
            remove
            {
                System.Action<FlowAnnotation> handler;
                do
                {
                    handler = _AnnotationUpdated;
                    var newHandler = (System.Action<FlowAnnotation>)System.Delegate.Remove(handler, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _AnnotationUpdated, newHandler, handler) == handler)
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        #endregion
        #endregion
        #region ctor
        public AnnotationLayer()
        {
            // Click wiring needs the visual tree's provider lookup, so it waits for Loaded.
            this.Loaded += AnnotationLayer_Loaded;
        }
        #endregion
        #region Event Handlers
        void AnnotationLayer_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the mouse hook register only once, even if the panel is
            // loaded again.
            Loaded -= AnnotationLayer_Loaded;
            // If no StretchContainer is provided, no click handler is attached and annotations
            // cannot be selected by clicking. Passing true makes WPF call the handler for
            // already-handled events too, though OnMouseLeftButtonDown then returns early on
            // those.
            var ownerContent = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<StretchContainer>(this);
            if (ownerContent != null)
                ownerContent.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
        }
        #endregion
        #region Annotation management
        internal void AddAnnotation(FlowAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");
            // Index is Count - 1, clamped at 0: with 3 children the new view goes in at index 2,
            // ahead of the current last child; with no children it goes in at 0.
            var goodZ = Math.Max(0, this.Children.Count - 1); // we want to be on top
            // An annotation of any other type gets no view, yet AnnotationAdded still fires for it
            // below.
            if (annotation is SimpleAnnotation)
                this.Children.Insert(goodZ, new SimpleTextAnnotationView((SimpleAnnotation)annotation));
            else if (annotation is RichTextAnnotation)
                this.Children.Insert(goodZ, new RichTextAnnotationView((RichTextAnnotation)annotation));
            else if (annotation is RectangleAnnotation)
                this.Children.Insert(goodZ, new RectangleAnnotationView((RectangleAnnotation)annotation));
            else if (annotation is ImageAnnotation)
                this.Children.Insert(goodZ, new ImageAnnotationView((ImageAnnotation)annotation));
            else if (annotation is ArrowAnnotation)
                this.Children.Insert(goodZ, new ArrowAnnotationView((ArrowAnnotation)annotation));
            // Raised after the view is inserted, so handlers can already find it in Children.
            if (_AnnotationAdded != null)
                _AnnotationAdded(annotation);
        }
        internal void AddAnnotations(IEnumerable<FlowAnnotation> annotations)
        {
            // A null sequence counts as empty and null items are skipped, whereas AddAnnotation
            // itself throws on null.
            foreach (var annotation in annotations ?? new FlowAnnotation[] { })
            {
                if (annotation == null)
                    continue;
                AddAnnotation(annotation);
            }
        }
        internal void AddOrUpdateAnnotation(FlowAnnotation annotation)
        {
            if (annotation == null)
                throw new ArgumentNullException("annotation");
            // Matches on the view's Id; only the first matching view is updated.
            var current = this.Children.OfType<IAnnotationView>().FirstOrDefault(v => v.Id == annotation.Id);
            if (current != null)
            {
                current.Update(annotation);
                if (_AnnotationUpdated != null)
                    _AnnotationUpdated(annotation);
            }
            else AddAnnotation(annotation);
        }
        /// <summary>
        /// Removes every view whose Id matches; an unknown or null Id removes nothing. ToArray
        /// snapshots the matches because Children is modified inside the loop.
        /// </summary>
        internal void RemoveAnnotation(string annotationId)
        {
            foreach (var el in this.Children
                                .OfType<IAnnotationView>()
                                .Where(v => v.Id == annotationId)
                                .OfType<UIElement>().ToArray())
            {
                // The event carries the view's own Annotation object, not one passed in, and fires
                // before the view is removed.
                if (_AnnotationRemoved != null
                    && el is IAnnotationView)
                    _AnnotationRemoved(((IAnnotationView)el).Annotation);
                this.Children.Remove(el);
            }
        }
        #endregion
        #region Selection / MouseLeftButtonDown
        /// <summary>
        /// Children are walked in reverse, so a later child wins over an earlier one at the same
        /// point; only the first visible hit is used.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled) return;
            var pt = e.GetPosition(this);
            foreach (var a in this.Children
                               .Where(ui => ui.Visibility == System.Windows.Visibility.Visible)
                               .OfType<IAnnotationView>()
                               .Reverse())
            {
                if (a.HitTest(pt))
                {
                    // Even without a FlowDesignerContent provider, the click is marked handled
                    // once an annotation is hit.
                    var flow = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<FlowDesignerContent>(this);
                    if (flow != null)
                        flow.SetAdornedComponent(a, e);
                    e.Handled = true;
                    break;
                }
            }
        }
        #endregion
        #region Layout
        /// <summary>
        /// Annotation views add the right and bottom edges of their bounds, not their DesiredSize,
        /// so the panel reaches from the origin to the furthest edge. Example: bounds at (10, 20)
        /// sized 100 by 50 give 110 by 70. Because the size starts at 0, negative coordinates never
        /// shrink it.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var maxsize = new Size(0, 0);
            foreach (var uielement in this.Children.Where(ui => ui != null && ui.Visibility == System.Windows.Visibility.Visible))
            {
                uielement.Measure(availableSize);
                if (uielement is IAnnotationView)
                {
                    var rect = ((IAnnotationView)uielement).GetBounds();
                    if (maxsize.Width < rect.Right)
                        maxsize.Width = rect.Right;
                    if (maxsize.Height < rect.Bottom)
                        maxsize.Height = rect.Bottom;
                }
                else
                {
                    var s = uielement.DesiredSize;
                    if (maxsize.Width < s.Width)
                        maxsize.Width = s.Width;
                    if (maxsize.Height < s.Height)
                        maxsize.Height = s.Height;
                }
            }
            return maxsize;
        }
        /// <summary>
        /// Each annotation view gets the whole panel rectangle and places itself via ArrangeSelf;
        /// any other child sits at the origin at its desired size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var child in this.Children.Where(ui => ui != null && ui.Visibility == System.Windows.Visibility.Visible))
            {
                if (child is IAnnotationView)
                    ((IAnnotationView)child).ArrangeSelf(new Rect(0, 0, finalSize.Width, finalSize.Height));
                else child.Arrange(new Rect(0, 0, child.DesiredSize.Width, child.DesiredSize.Height));
            }
            return finalSize;
        }
        #endregion
        #region Misc
        /// <summary>
        /// Queried afresh from Children on each enumeration, so it reflects later adds and
        /// removals.
        /// </summary>
        public IEnumerable<IAnnotationView> Annotations { get { return this.Children.OfType<IAnnotationView>(); } }
        /// <summary>
        /// Compares Annotation.Id rather than the view's Id as the other lookups do, skips views
        /// with no Annotation, and returns null when nothing matches.
        /// </summary>
        internal IAnnotationView GetAnnotationView(string annotationId)
        {
            foreach (var a in this.Annotations)
            {
                if (a != null
                    && a.Annotation != null
                    && a.Annotation.Id == annotationId)
                    return a;
            }
            return null;
        }
        #endregion
    }
}
