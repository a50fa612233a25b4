using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Shows an error to the user in a dialog window: a title, a description and, folded out, the
	/// exception's details. The static Show methods may be called from any thread, and log the
	/// exception too.
	/// </summary>
	public class SilverErrorPopup : ContentControl
	{
		private static readonly Log log = new Log("SilverErrorPopup");

		private readonly TextBlock titleText = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };
		private readonly TextBlock descriptionText = new TextBlock { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };
		private readonly ContentControl details = new ContentControl { Margin = new Thickness(5) };
		private readonly Button closeButton = new Button { Content = "Close", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(5), MinWidth = 60 };
		private SilverWindowBase window;

		public SilverErrorPopup()
		{
			StackPanel panel = new StackPanel { MinWidth = 300, MaxWidth = 600 };
			panel.Children.Add(this.titleText);
			panel.Children.Add(this.descriptionText);
			panel.Children.Add(this.details);
			panel.Children.Add(this.closeButton);
			base.Content = panel;
			this.closeButton.Click += (s, e) => this.Close();
			this.HasCloseButton = true;
			ThemeManager.SetStyleKey(this, "SilverErrorPopup");
		}

		public string Title
		{
			get { return this.titleText.Text; }
			set { this.titleText.Text = value; }
		}

		public string Description
		{
			get { return this.descriptionText.Text; }
			set { this.descriptionText.Text = value; }
		}

		/// <summary>
		/// Further content shown under the description (the exception's details).
		/// </summary>
		public new object Content
		{
			get { return this.details.Content; }
			set { this.details.Content = value; }
		}

		/// <summary>
		/// The error's details as text (shown read-only, scrollable, under the description).
		/// </summary>
		public string Details
		{
			get
			{
				TextBox box = this.details.Content as TextBox;
				return box != null ? box.Text : this.details.Content as string;
			}
			set
			{
				this.Content = string.IsNullOrEmpty(value) ? null : new TextBox { Text = value, IsReadOnly = true, TextWrapping = TextWrapping.Wrap, MaxHeight = 200, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
			}
		}

		public bool HasCloseButton
		{
			get { return this.closeButton.Visibility == Visibility.Visible; }
			set { this.closeButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
		}

		public void Show()
		{
			if (this.window != null)
				return;
			// The popup shows its own title and close button, so the window has no frame.
			this.window = new SilverWindowBase(this) { LayerGroupId = KnownSilverLayerGroups.DialogLayers, CanMaximize = false, CanClose = false };
			this.window.Show();
		}

		public void Close()
		{
			if (this.window == null)
				return;
			this.window.Close();
			this.window.Content = null;
			this.window = null;
		}

		/// <summary>
		/// The exception and its inner exceptions, message and stack trace each.
		/// </summary>
		private static string GetDetails(Exception ex)
		{
			StringBuilder text = new StringBuilder();
			for (Exception current = ex; current != null; current = current.InnerException)
			{
				text.AppendLine(current.GetType().FullName + ": " + current.Message);
				if (current.StackTrace != null)
					text.AppendLine(current.StackTrace);
			}
			return text.ToString();
		}

		public static void LogException(string message, Exception ex)
		{
			log.LogError(null, ex, "{0}", message ?? string.Empty);
		}

		public static void ShowException(string title, string description, Exception ex)
		{
			LogException(description, ex);
			SilverDispatcher.SafeSend(() => new SilverErrorPopup
			{
				Title = title,
				Description = description,
				Details = ex == null ? null : GetDetails(ex)
			}.Show());
		}

		public static void ShowException(string description, Exception ex)
		{
			ShowException("Error", description, ex);
		}

		public static void ShowException(Exception ex)
		{
			ShowException("Error", ex == null ? string.Empty : ex.Message, ex);
		}

		/// <summary>
		/// Same as ShowException (the name the callers also use).
		/// </summary>
		public static void ShowExeption(string description, Exception ex)
		{
			ShowException(description, ex);
		}

		public static void ShowExeption(Exception ex)
		{
			ShowException(ex);
		}

		public static void ShowErrorPopup(Exception ex)
		{
			ShowException(ex);
		}

		/// <summary>
		/// Shows the exception, never throwing itself (for use in error handlers).
		/// </summary>
		public static void ShowExceptionSafely(Exception ex)
		{
			try
			{
				ShowException(ex);
			}
			catch (Exception)
			{
			}
		}
	}
}
