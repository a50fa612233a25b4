using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.PropertyGrid.EditEntityPanelContext;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// ContextCreated, the search box (UseSearch), the panel view of the context
	/// (WrapContextProvider), the check of the context's issues before an accepted edit ends
	/// (TestValidationOnCommit) and the key of the editor's window size (WindowId).
	/// </summary>
	public partial class ContextEditor : IPersistPopupSize
	{
		/// <summary>
		/// Raised on the UI thread once the edited context is shown.
		/// </summary>
		public event ContextCreatedEventHandler ContextCreated;

		/// <summary>
		/// Shows a search box above the properties; only properties whose path holds the text
		/// (and the categories above them) are shown.
		/// </summary>
		public bool UseSearch { get; set; }

		/// <summary>
		/// Shows the context as a panel (EditEntityPanelContextProvider: lone top categories cut).
		/// </summary>
		public bool WrapContextProvider { get; set; }

		/// <summary>
		/// Whether OK is refused while the context has a fatal validation issue.
		/// </summary>
		public bool TestValidationOnCommit { get; set; } = true;

		/// <summary>
		/// The key the window showing this editor keeps its size under.
		/// </summary>
		public string WindowId { get; set; }

		private void RaiseContextCreated(IContextProvider current)
		{
			ContextCreatedEventHandler handler = this.ContextCreated;
			if (handler != null)
				handler(this, new ContextCreatedEventArgs(current));
		}

		private IContextProvider WrapForView(IContextProvider current)
		{
			if (this.WrapContextProvider && !(current is EditEntityPanelContextProvider))
				return new EditEntityPanelContextProvider(current);
			return current;
		}

		/// <summary>
		/// The fatal issues that keep an accepted edit from ending, shown to the user; false when
		/// there are none (or no check is asked for).
		/// </summary>
		private bool RefusesCommit()
		{
			if (!this.TestValidationOnCommit)
				return false;
			ValidationIssue[] fatal = this.GetCurrentValidationIssues().Where(i => i.Level == BreakLevel.Fatal).ToArray();
			if (fatal.Length == 0)
				return false;
			NorbeTix.UI.Dialogs.MessageDialog.Error("Validation", NorbeTix.UI.Extenders.BuildValidationIssuesMessage(fatal));
			return true;
		}

		private FrameworkElement WithSearch(IContextProvider current, FrameworkElement view)
		{
			if (!this.UseSearch)
				return view;
			SilverSearchBox search = new SilverSearchBox { Margin = new Thickness(2) };
			ContentControl host = new ContentControl { Content = view, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Stretch };
			search.TextChanged += (s, e) =>
			{
				string text = search.Text;
				host.Content = string.IsNullOrWhiteSpace(text)
					? this.CreateContextView(current)
					: this.CreateContextView(new FilteredContextProvider((provider, path) => Matches(provider, path, text.Trim()), current, false));
			};
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(search, Dock.Top);
			panel.Children.Add(search);
			panel.Children.Add(host);
			return panel;
		}

		/// <summary>
		/// A path is kept when one of its names holds the text, or a node below it does.
		/// </summary>
		private static bool Matches(IContextProvider provider, string[] path, string text)
		{
			if (path.Any(p => p != null && p.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
				return true;
			if (path.Length > 16)
				return false;
			foreach (ContextNode child in provider.GetChildrenNodes(path) ?? new ContextNode[0])
			{
				if (child == null)
					continue;
				if (!string.IsNullOrEmpty(child.DisplayName) && child.DisplayName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
					return true;
				if (Matches(provider, path.Concat(new[] { child.Name }).ToArray(), text))
					return true;
			}
			return false;
		}
	}
}
