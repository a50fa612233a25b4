/*
 * Places adorner elements over other elements: each child of this panel names its target through
 * attached properties, either by name or by direct reference. It sits at a fractional position
 * inside the target's rendered bounds, is aligned by its own alignment settings, and is then
 * shifted by pixel offsets. Children implementing ISelfPositioningAdorner may place themselves,
 * with ArrangeChild as the fallback. The Add, Ensure, Update and Remove methods write or clear
 * those attached values, and each layout pass is followed by one extra arrange so adorners follow
 * targets that moved.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static NorbeTix.UI.Extensions;
using DecisionsFramework.Utilities.Extenders;

namespace NorbeTix.UI.Adorners {
	public class AdornerLayer : Panel, IAdornerLayer {
		public static string GetAttachedToName(DependencyObject target) {
			return (string)target.GetValue(AttachedToNameProperty);
		}
		public static void SetAttachedToName(DependencyObject target, string value) {
			target.SetValue(AttachedToNameProperty, value);
		}
		public static UIElement GetAttachedTo(DependencyObject target) {
			return (UIElement)target.GetValue(AttachedToProperty);
		}
		public static void SetAttachedTo(DependencyObject target, UIElement value) {
			target.SetValue(AttachedToProperty, value);
		}
		public static double GetOffsetX(DependencyObject target) {
			return (double)target.GetValue(OffsetXProperty);
		}
		public static void SetOffsetX(DependencyObject target, double value) {
			target.SetValue(OffsetXProperty, value);
		}
		public static double GetOffsetY(DependencyObject target) {
			return (double)target.GetValue(OffsetYProperty);
		}
		public static void SetOffsetY(DependencyObject target, double value) {
			target.SetValue(OffsetYProperty, value);
		}
		public static double GetOffsetWidth(DependencyObject target) {
			return (double)target.GetValue(OffsetWidthProperty);
		}
		public static void SetOffsetWidth(DependencyObject target, double value) {
			target.SetValue(OffsetWidthProperty, value);
		}
		public static double GetOffsetHeight(DependencyObject target) {
			return (double)target.GetValue(OffsetHeightProperty);
		}
		public static void SetOffsetHeight(DependencyObject target, double value) {
			target.SetValue(OffsetHeightProperty, value);
		}
		public static double GetPositionX(DependencyObject target) {
			return (double)target.GetValue(PositionXProperty);
		}
		public static void SetPositionX(DependencyObject target, double value) {
			target.SetValue(PositionXProperty, value);
		}
		public static double GetPositionY(DependencyObject target) {
			return (double)target.GetValue(PositionYProperty);
		}
		public static void SetPositionY(DependencyObject target, double value) {
			target.SetValue(PositionYProperty, value);
		}
		/// <summary>
		/// PositionX and PositionY are fractions of the target's render width and height, where 0
		/// is its left or top edge and 1 its right or bottom edge; the four Offset values are
		/// pixels added after alignment.
		/// </summary>
		public static DependencyProperty AttachedToNameProperty = DependencyProperty.RegisterAttached("AttachedToName", typeof(string), typeof(AdornerLayer), null);
		public static DependencyProperty AttachedToProperty = DependencyProperty.RegisterAttached("AttachedTo", typeof(UIElement), typeof(AdornerLayer), null);
		public static DependencyProperty OffsetXProperty = DependencyProperty.RegisterAttached("OffsetX", typeof(double), typeof(AdornerLayer), null);
		public static DependencyProperty OffsetYProperty = DependencyProperty.RegisterAttached("OffsetY", typeof(double), typeof(AdornerLayer), null);
		public static DependencyProperty OffsetWidthProperty = DependencyProperty.RegisterAttached("OffsetWidth", typeof(double), typeof(AdornerLayer), null);
		public static DependencyProperty OffsetHeightProperty = DependencyProperty.RegisterAttached("OffsetHeight", typeof(double), typeof(AdornerLayer), null);
		public static DependencyProperty PositionXProperty = DependencyProperty.RegisterAttached("PositionX", typeof(double), typeof(AdornerLayer), null);
		public static DependencyProperty PositionYProperty = DependencyProperty.RegisterAttached("PositionY", typeof(double), typeof(AdornerLayer), null);

		private bool updating;

		public AdornerLayer() {
			// NOTE: Using LayoutUpdate instead of OnRenderSizeChanged allows us to reposition after a layout pass
			LayoutUpdated += OnLayoutUpdated;
		}
		/// <summary>
		/// After an outside layout pass the flag is false, so it is set and an arrange is queued.
		/// The LayoutUpdated raised by that queued pass finds the flag set, clears it and stops, so
		/// there is one extra arrange rather than an endless loop.
		/// </summary>
		public void OnLayoutUpdated(object sender, System.EventArgs e) {
			if (updating) {
				updating = false;
			} else {
				updating = true;
				InvalidateArrange();
			}
		}

		/// <summary>
		/// Measuring each child is what makes DesiredSize valid for ArrangeChild. Width and height
		/// are maximized separately, so children wanting 50x10 and 20x30 give 50x30.
		/// </summary>
		protected sealed override Size MeasureOverride(Size availableSize) {
			var size = new Size(0, 0);

			// Check the desired size of each child and get a union of all desired sizes...
			foreach (UIElement child in this.Children) {
				child.Measure(availableSize);
				size = new Size(Math.Max(size.Width, child.DesiredSize.Width), Math.Max(size.Height, child.DesiredSize.Height));
			}
			return size;
		}
		protected sealed override Size ArrangeOverride(Size finalSize) {
			InternalArrangeOverride(finalSize);
			return finalSize;
		}
		/// <summary>
		/// A self-positioning child with no resolvable target is not arranged at all; one whose
		/// Position returns false is handled by ArrangeChild.
		/// </summary>
		protected virtual void InternalArrangeOverride(Size finalSize) {
			foreach (UIElement child in this.Children) {
				// Check if the adorner self-positions...
				if (child is ISelfPositioningAdorner) {
					// Retrieve the adorned control...
					UIElement adornedElement = GetAttachedToElement(child);

					// Do we have an element to attach to?
					if (adornedElement == null)
						// Nope, skip this element...
						continue;

					// Let the adorner position itself...
					if (((ISelfPositioningAdorner)child).Position(this, adornedElement))
						// All done...
						continue;
				}

				// Fall back to arranging the child on our own...
				ArrangeChild(child, finalSize);
			}
		}
		protected virtual void ArrangeChild(UIElement child, Size size) {
			// Retrieve the adorned control...
			UIElement adornedElement = GetAttachedToElement(child);

			// Do we have an element to attach to?
			if (adornedElement == null)
				// Nope, skip this element...
				return;

			// Retrieve the positioning parameters...
			double positionX = GetPositionX(child);
			double positionY = GetPositionY(child);

			// A non-finite position becomes 0, which pins the adorner to the target's left or top
			// edge.
			if (double.IsNaN(positionX) || double.IsInfinity(positionX)) positionX = 0;
			if (double.IsNaN(positionY) || double.IsInfinity(positionY)) positionY = 0;

			// Get the top-left position of the adorned control...
			GeneralTransform childTransform = null;
			// TransformToVisual throws ArgumentException when the target and this layer have no
			// common visual ancestor; the adorner is then collapsed and left unarranged.
			try { childTransform = adornedElement.TransformToVisual(this); }
			catch (ArgumentException) { child.Visibility = Visibility.Collapsed; return; }
			var childBounds = new Rect(childTransform.Transform(new Point(0, 0)), adornedElement.RenderSize);

			// Calculate the position of the target rectangle...
			childBounds.X += positionX*adornedElement.RenderSize.Width;
			childBounds.Y += positionY*adornedElement.RenderSize.Height;

			if (child is FrameworkElement) {
				var element = (FrameworkElement)child;
				// Stretch the size of the child to the size of the adorned element if it aligns always-horizontally...
				if (element.HorizontalAlignment == HorizontalAlignment.Stretch) {
					childBounds.Width = adornedElement.RenderSize.Width;
				} else {
					childBounds.Width = element.DesiredSize.Width;
					// Continuing the example with a 30-wide child: Left keeps X at 300, Center
					// moves it to 285 and Right to 270.
					if (element.HorizontalAlignment == HorizontalAlignment.Center) childBounds.X -= element.DesiredSize.Width/2.0;
					else if (element.HorizontalAlignment == HorizontalAlignment.Right) childBounds.X -= element.DesiredSize.Width;
				}
				// Stretch the size of the child to the size of the adorned element if it aligns always-vertically...
				if (element.VerticalAlignment == VerticalAlignment.Stretch) {
					childBounds.Height = adornedElement.RenderSize.Height;
				} else {
					childBounds.Height = element.DesiredSize.Height;
					// With Bottom alignment, a 20-high child at anchor Y 70 ends at Y 49, one
					// pixel above its plain height.
					if (element.VerticalAlignment == VerticalAlignment.Center) childBounds.Y -= element.DesiredSize.Height/2.0;
					else if (element.VerticalAlignment == VerticalAlignment.Bottom) childBounds.Y -= element.DesiredSize.Height + 1; // hack for style border
				}
			}

			// Retrieve the relative offset...
			double offsetX = GetOffsetX(child);
			double offsetY = GetOffsetY(child);
			// Retrieve the relative size offset...
			double offsetWidth = GetOffsetWidth(child);
			double offsetHeight = GetOffsetHeight(child);

			// Non-finite offsets are skipped, not zeroed.
			if (!double.IsInfinity(offsetX) && !double.IsNaN(offsetX)) childBounds.X += offsetX;
			if (!double.IsInfinity(offsetY) && !double.IsNaN(offsetY)) childBounds.Y += offsetY;

			if (!double.IsInfinity(offsetWidth) && !double.IsNaN(offsetWidth)) childBounds.Width += offsetWidth;
			if (!double.IsInfinity(offsetHeight) && !double.IsNaN(offsetHeight)) childBounds.Height += offsetHeight;

			child.Arrange(childBounds);
		}

		/// <summary>
		/// The name wins. AttachedTo is used only when AttachedToName is empty or FindName returns
		/// no UIElement for it.
		/// </summary>
		protected UIElement GetAttachedToElement(UIElement child) {
			UIElement result = null;
			string name = GetAttachedToName(child);
			if (!string.IsNullOrEmpty(name))
				result = this.FindName(name) as UIElement;
			if (result == null)
				result = GetAttachedTo(child);
			return result;
		}

		/// <summary>
		/// The values are written before the child is added, so the first arrange already sees
		/// them. Any exception from Children.Add is caught and dropped, and the values stay on the
		/// adorner either way.
		/// </summary>
		public void AddAdorner(UIElement target, UIElement adorner, double positionX, double positionY) {
			SetAttachedTo(adorner, target);
			SetPositionX(adorner, positionX);
			SetPositionY(adorner, positionY);
			try {
				// Add to children...
				this.Children.Add(adorner);
			}
			catch {
			}
		}
		public void UpdateAdorner(UIElement adorner, double positionX, double positionY) {
			SetPositionX(adorner, positionX);
			SetPositionY(adorner, positionY);
		}
		/// <summary>
		/// For an existing child, this retargets and repositions it in place; otherwise it adds the
		/// adorner. Offsets already on the adorner are left untouched in both cases.
		/// </summary>
		public void EnsureAdorner(UIElement target, UIElement adorner, double positionX, double positionY) {
			// Is the adorner already added?
			if (this.Children.Contains(adorner)) {
				SetAttachedTo(adorner, target);
				UpdateAdorner(adorner, positionX, positionY);
			} else
				AddAdorner(target, adorner, positionX, positionY);
		}
		/// <summary>
		/// All eight attached values are cleared so a reused element carries no old target,
		/// position or offsets. Elements that are not children are ignored.
		/// </summary>
		public void RemoveAdorner(UIElement adorner) {
			if (!this.Children.Contains(adorner))
				return;

			adorner.ClearValue(AttachedToProperty);
			adorner.ClearValue(AttachedToNameProperty);
			adorner.ClearValue(OffsetXProperty);
			adorner.ClearValue(OffsetYProperty);
			adorner.ClearValue(OffsetWidthProperty);
			adorner.ClearValue(OffsetHeightProperty);
			adorner.ClearValue(PositionXProperty);
			adorner.ClearValue(PositionYProperty);

			this.Children.Remove(adorner);
		}
		public void RemoveAdorners(UIElement target) {
			// Children are copied into a list first because RemoveAdorner edits Children while
			// this loop runs.
			var adorners = new List<UIElement>(System.Linq.Enumerable.OfType<UIElement>(this.Children));
			foreach (UIElement child in adorners) {
				UIElement adornedElement = GetAttachedToElement(child);
				if (adornedElement == target)
					RemoveAdorner(child);
			}
		}
		public void RemoveAllAdorners() {
			var adorners = new List<UIElement>(System.Linq.Enumerable.OfType<UIElement>(this.Children));
			foreach (UIElement child in adorners) {
				UIElement adornedElement = GetAttachedToElement(child);
				// Only children that resolve to a target are removed; those with neither a
				// resolving name nor an AttachedTo value stay.
				if (adornedElement != null)
					RemoveAdorner(child);
			}
		}
		/// <summary>
		/// For example, OffsetY -4 lifts the adorner four pixels above its aligned place, and
		/// OffsetWidth 10 widens it by ten.
		/// </summary>
		public void SetAdornerOffsets(UIElement adorner, double offsetX, double offsetY, double offsetWidth, double offsetHeight) {
			SetOffsetX(adorner, offsetX);
			SetOffsetY(adorner, offsetY);
			SetOffsetWidth(adorner, offsetWidth);
			SetOffsetHeight(adorner, offsetHeight);
		}
	}
}
