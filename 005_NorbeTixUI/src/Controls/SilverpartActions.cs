using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// The actions button shown over a silver part while the pointer is on it; a click opens the
	/// part's actions menu.
	/// </summary>
	public class SilverpartActions : Button, IDisposable
	{
		public SilverpartActions()
		{
			this.Content = "...";
			ThemeManager.SetStyleKey(this, "SilverPartActions");
			this.Click += this.OnClick;
		}

		public SilverPart SilverPart { get; set; }

		private void OnClick(object sender, RoutedEventArgs e)
		{
			if (this.SilverPart != null)
				this.SilverPart.ShowActionsMenu(this);
		}

		public void Dispose()
		{
			this.Click -= this.OnClick;
			this.SilverPart = null;
		}
	}
}
