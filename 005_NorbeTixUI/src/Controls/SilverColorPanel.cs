/*
 * Builds a solid-color picker from a fixed palette of swatch buttons, a row of recently picked
 * colors and a text box for a typed value. A swatch click and the box losing focus both go through
 * Pick. Pick sets DesignerColor, which rewrites the box text, then updates a recent-color list
 * shared by every panel, rebuilds this panel's recent row and raises ColorChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Picks a solid color: a palette of swatches, the colors picked lately (when
	/// ShowRecentColors), and a box for a "#RRGGBB" value.
	/// </summary>
	public class SilverColorPanel : ContentControl
	{
		/// <summary>
		/// Static, so every panel shares it, newest first, at most 8 entries; it is locked on each
		/// use.
		/// </summary>
		private static readonly List<string> recentColors = new List<string>();
		private static readonly string[] palette =
		{
			"#FFFFFF", "#C0C0C0", "#808080", "#404040", "#000000", "#FF0000", "#800000", "#FFFF00",
			"#808000", "#00FF00", "#008000", "#00FFFF", "#008080", "#0000FF", "#000080", "#FF00FF", "#800080", "#FFA500"
		};

		private readonly WrapPanel swatches = new WrapPanel { MaxWidth = 200 };
		private readonly WrapPanel recent = new WrapPanel { MaxWidth = 200 };
		private readonly TextBox valueBox = new TextBox { Margin = new Thickness(2) };
		private DesignerColor designerColor;

		public SilverColorPanel()
		{
			foreach (string color in palette)
				this.swatches.Children.Add(this.Swatch(color));
			// Blank or whitespace text is ignored by Pick; other text is taken as it stands,
			// trimmed.
			this.valueBox.LostFocus += (s, e) => this.Pick(this.valueBox.Text);
			StackPanel panel = new StackPanel();
			panel.Children.Add(this.swatches);
			panel.Children.Add(this.recent);
			panel.Children.Add(this.valueBox);
			this.Content = panel;
			// Setting this also fills the recent row from the shared list, so a new panel shows
			// colors picked in other panels.
			this.ShowRecentColors = true;
		}

		public bool ShowRecentColors
		{
			get { return this.recent.Visibility == Visibility.Visible; }
			set
			{
				this.recent.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				this.UpdateRecent();
			}
		}

		/// <summary>
		/// The picked color (solid).
		/// </summary>
		public DesignerColor DesignerColor
		{
			get { return this.designerColor; }
			set
			{
				this.designerColor = value;
				this.valueBox.Text = value == null ? string.Empty : value.ColorName;
			}
		}

		public event EventHandler ColorChanged;

		private Button Swatch(string color)
		{
			Button swatch = new Button { Width = 18, Height = 18, Margin = new Thickness(1), Background = new SolidColorBrush(ColorUtilities.GetColorFromString(color)), Tag = color, ToolTip = color };
			swatch.Click += (s, e) => this.Pick((string)((Button)s).Tag);
			return swatch;
		}

		private void Pick(string color)
		{
			if (string.IsNullOrWhiteSpace(color))
				return;
			color = color.Trim();
			this.DesignerColor = new DesignerColor { ColorName = color };
			lock (recentColors)
			{
				// Moving the color to the front keeps it unique: with [A, B], picking B gives [B,
				// A], and a ninth distinct color drops the oldest.
				recentColors.Remove(color);
				recentColors.Insert(0, color);
				if (recentColors.Count > 8)
					recentColors.RemoveAt(recentColors.Count - 1);
			}
			this.UpdateRecent();
			if (this.ColorChanged != null)
				this.ColorChanged(this, EventArgs.Empty);
		}

		private void UpdateRecent()
		{
			// Only this panel's row is rebuilt; other panels show the new order after their own
			// UpdateRecent runs.
			this.recent.Children.Clear();
			if (!this.ShowRecentColors)
				return;
			lock (recentColors)
				foreach (string color in recentColors)
					this.recent.Children.Add(this.Swatch(color));
		}
	}
}
