using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>This is a fairly cheap trick</summary>
	/// <remarks>
	/// This content control takes its content and exposes
	/// it as the value of the SuggestedWidth property of
	/// the container. It can then be applied to a style for
	/// a ListBoxItem or customized to a particular ListBoxItem
	/// and bound to the parent container's LabelSize attached
	/// property.
	/// 
	/// This cannot be solved with a simple binding to the LabelSize
	/// because there is no native binding mode that will allow the value
	/// to be simultaneously written from source to target while also
	/// being written from target to source. This is a very manual OneWayToSource
	/// binding.
	/// </remarks>
	public sealed class SameSizeContent : ContentControl
	{
		private const int MaxLabelSize = 100;
		private const double minContainterWidth = 350;

		/// <summary>
		/// Attached to the container, so every SameSizeContent under one container shares one label
		/// width.
		/// </summary>
		public static DependencyProperty LabelWidthProperty = DependencyProperty.RegisterAttached("LabelWidth",
			typeof(double), typeof(Control), null);

		public static void SetLabelWidth(DependencyObject target, double value)
		{
			// The width only grows and is capped: with a stored 40, setting 30 keeps 40, and
			// setting 150 stores 100.
			target.SetValue(LabelWidthProperty, Math.Min(MaxLabelSize, Math.Max(GetLabelWidth(target), value)));
		}

		public static double GetLabelWidth(DependencyObject target)
		{
			return (double)target.GetValue(LabelWidthProperty);
		}

		/// <summary>
		/// Any width change from the shared container triggers a fresh measure so this label
		/// follows siblings.
		/// </summary>
		private static void OnSuggestedWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			SameSizeContent content = sender as SameSizeContent;
			content.InvalidateMeasure();
		}

		public static DependencyProperty SuggestedWidthProperty = DependencyProperty.Register("SuggestedWidth",
		  typeof(double), typeof(SameSizeContent),
		  new PropertyMetadata(0.0, OnSuggestedWidthChanged));

		public double SuggestedWidth
		{
			get { return (double)GetValue(SuggestedWidthProperty); }
			set { SetValue(SuggestedWidthProperty, value); }
		}

		bool bound = false;

		public SameSizeContent()
		{
			IsTabStop = false;
			this.Loaded += OnSameSizeContentLoaded;

		}

		protected override Size MeasureOverride(Size availableSize)
		{
			var content = Content as UIElement;
			if (content == null || content.Visibility == Visibility.Collapsed)
				return new Size(SuggestedWidth, 0);

			// An unset local value means no container binding exists yet, so the content's own
			// width is used alone.
			object suggestedValue = ReadLocalValue(SuggestedWidthProperty);
			double suggestedWidth = suggestedValue == DependencyProperty.UnsetValue ? double.NaN : SuggestedWidth;

			availableSize = base.MeasureOverride(availableSize);

			// Width is the larger of the shared width and this content's need: shared 60, content
			// 80 gives 80.
			var actualWidth = double.IsNaN(suggestedWidth) ? availableSize.Width : Math.Max(suggestedWidth, availableSize.Width);

			// Only a wider result is pushed back to the container, and only up to 100, so one long
			// label cannot widen every row past the cap.
			if ((double.IsNaN(suggestedWidth) || suggestedWidth < actualWidth)
				&& actualWidth <= MaxLabelSize)
				SuggestedWidth = actualWidth;

			return new Size(actualWidth, content.DesiredSize.Height);
		}

		/// <summary>
		/// Bound once, on first load, because the visual parents are not reachable before then.
		/// </summary>
		private void OnSameSizeContentLoaded(object sender, RoutedEventArgs e)
		{
			if (!this.bound)
			{
				// A ContextEditor found via the provider takes precedence; otherwise the nearest
				// SilverNodeContainer ancestor supplies the shared width.
				var parentContainer = GetContainer() ?? GetNodeContainer() as DependencyObject;
				if (parentContainer != null)
				{
					bound = true;

					var binding = new Binding();
					binding.Source = parentContainer;
					binding.Path = new PropertyPath("LabelWidth");
					binding.Mode = BindingMode.TwoWay;

					SetBinding(SameSizeContent.SuggestedWidthProperty, binding);
				}
			}
		}

		private SilverNodeContainer GetNodeContainer()
		{
			DependencyObject parent = this;
			SilverNodeContainer container = null;
			while (parent != null)
			{
				if (parent is SilverNodeContainer)
				{
					container = (SilverNodeContainer)parent;
					break;
				}
				else
				{
					parent = VisualTreeHelper.GetParent(parent);
				}
			}

			return container;
		}

		private DependencyObject GetContainer()
		{
			ContextEditor editor = Extenders.GetProvidedStuff<ContextEditor>(this);
			if (editor == null)
			{
				return null;
			}
			// These two editor types get no shared label width, so their labels size individually.
			if (editor.EditorType == DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.DataAssociation || editor.EditorType == DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.ArrayEditor)
			{
				return null;
			}
			// Narrower than 350 the label width is reset to 0; otherwise it is 30 percent, e.g.
			// 500 wide gives 150. This sets the value directly, bypassing the cap in
			// SetLabelWidth.
			if (editor.ActualWidth < minContainterWidth)
			{
				editor.SetValue(LabelWidthProperty, 0.0);
			}
			else
			{
				editor.SetValue(LabelWidthProperty, editor.ActualWidth * 30 / 100);
			}
			// The handler is added each time this runs, and it keeps the 30 percent rule current
			// on resize.
			editor.SizeChanged += new SizeChangedEventHandler(OnContextEditorSizeChanged);
			return editor;
		}

		private void OnContextEditorSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.NewSize.Width < minContainterWidth)
			{
				(sender as DependencyObject).SetValue(LabelWidthProperty, 0.0);
			}
			else
			{
				(sender as DependencyObject).SetValue(LabelWidthProperty, e.NewSize.Width * 30 / 100);
			}
			this.InvalidateMeasure();
		}
	}
}
