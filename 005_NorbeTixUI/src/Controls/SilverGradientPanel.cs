/*
 * Keeps two text boxes for the start and end color names and rebuilds the preview brush from
 * DesignerColor whenever either text changes. The DesignerColor getter builds a two-stop gradient
 * at offsets 0 and 1, using the start name also as ColorName. Its setter reads the first and last
 * stops back into the boxes. The copy button writes "start;end" to the clipboard, and
 * ShowCopyButton only toggles that button's visibility.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Picks a linear gradient from a start and an end color, with a preview; the copy button puts
	/// the gradient's colors on the clipboard.
	/// </summary>
	public class SilverGradientPanel : ContentControl
	{
		private readonly TextBox startBox = new TextBox { Margin = new Thickness(2) };
		private readonly TextBox endBox = new TextBox { Margin = new Thickness(2) };
		private readonly Border preview = new Border { Height = 24, Margin = new Thickness(2) };
		private readonly Button copyButton = new Button { Content = "Copy", Margin = new Thickness(2) };

		public SilverGradientPanel()
		{
			this.startBox.TextChanged += (s, e) => this.UpdatePreview();
			this.endBox.TextChanged += (s, e) => this.UpdatePreview();
			// The two texts are joined as typed, without being checked as colors.
			this.copyButton.Click += (s, e) => ClipboardUtils.SetText(this.startBox.Text + ";" + this.endBox.Text);
			StackPanel panel = new StackPanel();
			panel.Children.Add(this.startBox);
			panel.Children.Add(this.endBox);
			panel.Children.Add(this.preview);
			panel.Children.Add(this.copyButton);
			this.Content = panel;
		}

		public bool ShowCopyButton
		{
			get { return this.copyButton.Visibility == Visibility.Visible; }
			set { this.copyButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
		}

		private static ThemeGradientType LinearType
		{
			get
			{
				// The first member, in enum value order, whose name contains "Linear" wins; with
				// none, the default value is used. This lookup runs on every get.
				foreach (ThemeGradientType type in Enum.GetValues(typeof(ThemeGradientType)))
					if (type.ToString().Contains("Linear"))
						return type;
				return default(ThemeGradientType);
			}
		}

		/// <summary>
		/// The gradient from the start color to the end color.
		/// </summary>
		public DesignerColor DesignerColor
		{
			get
			{
				return new DesignerColor
				{
					Type = LinearType,
					ColorName = this.startBox.Text,
					GradientStops = new[]
					{
						new DesignerGradientStop { Offset = 0, ColorName = this.startBox.Text },
						new DesignerGradientStop { Offset = 1, ColorName = this.endBox.Text }
					}
				};
			}
			set
			{
				// A null value and null GradientStops both become an empty array, so only the stop
				// count decides the cases below.
				DesignerGradientStop[] stops = value == null ? new DesignerGradientStop[0] : (value.GradientStops ?? new DesignerGradientStop[0]);
				// With stops {red, green, blue}, start is red and end is blue, and green is
				// dropped. With {red}, both are red. With no stops, start takes ColorName and end
				// copies it.
				this.startBox.Text = stops.Length > 0 ? stops.First().ColorName : (value == null ? string.Empty : value.ColorName);
				// Setting the start box has already redrawn the preview with the old end color, so
				// this assignment redraws it again with both new values.
				this.endBox.Text = stops.Length > 1 ? stops.Last().ColorName : this.startBox.Text;
			}
		}

		private void UpdatePreview()
		{
			// Each read of DesignerColor builds a new gradient from the boxes' current texts.
			this.preview.Background = ColorUtilities.GetBrush(this.DesignerColor);
		}
	}
}
