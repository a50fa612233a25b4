using System;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Shows the picked colour as a swatch; a click opens a SilverColorDialog below it, and OK (or
	/// Clear) there makes its colour the picked one and raises SelectedColorChanged. PickGradient
	/// and PickBrush offer the gradient and theme-brush tabs besides plain colours.
	/// </summary>
	public class SilverColorPicker : SilverDropDown
	{
		private readonly BrushPreview preview = new BrushPreview { Margin = new Thickness(2) };
		private SilverColorDialog dialog;
		private DesignerColor designerColor;

		public SilverColorPicker()
		{
			PickGradient = true;
			PickBrush = true;
			Template = null;
			MinWidth = 24;
			MinHeight = 20;
			AddVisualChild(preview);
			MouseLeftButtonUp += (s, e) =>
			{
				if (!IsDropDownOpen)
					OpenDropDown();
			};
		}

		/// <summary>
		/// Raised when the user picked (or cleared) a colour.
		/// </summary>
		public event EventHandler SelectedColorChanged;

		public bool PickGradient { get; set; }

		public bool PickBrush { get; set; }

		public DesignerColor DesignerColor
		{
			get { return designerColor; }
			set
			{
				designerColor = value;
				preview.Brush = value == null ? null : ColorUtilities.GetBrush(value);
			}
		}

		protected override FrameworkElement ContentElement
		{
			get
			{
				dialog = new SilverColorDialog
				{
					ShowColors = true,
					ShowGradients = PickGradient,
					ShowBrushes = PickBrush,
					DesignerColor = designerColor
				};
				dialog.DialogClosed += OnDialogClosed;
				return dialog;
			}
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Visual GetVisualChild(int index)
		{
			return preview;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			preview.Measure(constraint);
			return preview.DesiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			preview.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}

		private void OnDialogClosed(object sender, RoutedEventArgs e)
		{
			SilverColorDialog closed = (SilverColorDialog)sender;
			closed.DialogClosed -= OnDialogClosed;
			CloseDropDown();
			if (!closed.DialogResult)
				return;
			DesignerColor = closed.DesignerColor;
			EventHandler handler = SelectedColorChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
