using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// How the context is shown: in the view its EditorType names (ContextEditor.Views) or, with
	/// DisplayFirstLevelAsWizard, as wizard steps; with
	/// ShowOkCancelButtons, OK and Cancel below it end the edit.
	/// </summary>
	public partial class ContextEditor : NorbeTix.UI.Providers.IProviderContainer
	{
		private IContextProvider context;
		private readonly Dictionary<System.Type, object> providedObjects = new Dictionary<System.Type, object>();

		/// <summary>
		/// Hands the editors shown here an object of type T (they find it with GetProvidedStuff).
		/// </summary>
		public void AddProvidedObject<T>(T value)
		{
			this.providedObjects[typeof(T)] = value;
		}

		/// <summary>
		/// Hands another context editor (a popup's) every object this one provides.
		/// </summary>
		internal void CopyProvidedObjectsTo(ContextEditor other)
		{
			foreach (KeyValuePair<System.Type, object> pair in this.providedObjects)
				other.providedObjects[pair.Key] = pair.Value;
		}

		public bool HasProvidedObject(System.Type type)
		{
			return this.providedObjects.ContainsKey(type);
		}

		public T GetProvidedObject<T>()
		{
			object value;
			return this.providedObjects.TryGetValue(typeof(T), out value) ? (T)value : default(T);
		}

		public object GetProvidedObject(System.Type type)
		{
			object value;
			return this.providedObjects.TryGetValue(type, out value) ? value : null;
		}

		public bool ShowOkCancelButtons { get; set; }

		public bool HideFirstLevel { get; set; }

		public bool DisplayFirstLevelAsWizard { get; set; }

		/// <summary>
		/// Whether object editors are offered beside the properties: the edited context's object
		/// editors show as links above them, each opening its editor on the context (the hosts that
		/// edit single values turn this off).
		/// </summary>
		public bool DisplayObjectEditors { get; set; } = true;

		/// <summary>
		/// The validation issues of every property of the edited context (none before it exists).
		/// </summary>
		public ValidationIssue[] GetCurrentValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			IContextProvider current = this.Context;
			if (current != null)
				VisitProperties(current, new string[0], current.GetRootNodes(), true, (path, node) => issues.AddRange((current.GetInvalidReasons(path) ?? new ValidationIssue[0]).Where(i => i != null)));
			return issues.ToArray();
		}

		/// <summary>
		/// Edits a context that already exists (instead of one a ContextBuilder makes).
		/// </summary>
		private void SetContext(IContextProvider value)
		{
			if (this.builder != null)
				this.SetContextBuilder(null);
			if (this.context != null)
				this.context.NodeChanged -= this.OnContextNodeChanged;
			this.context = value;
			this.Content = null;
			if (value == null)
				return;
			value.NodeChanged += this.OnContextNodeChanged;
			this.ShowContext(value);
		}

		private void ShowContext(IContextProvider current)
		{
			FrameworkElement view = this.WithSearch(this.WrapForView(current), this.CreateContextView(this.WrapForView(current)));
			this.ShowView(this.WithObjectEditors(current, view));
			this.RaiseContextCreated(current);
		}

		private FrameworkElement CreateContextView(IContextProvider current)
		{
			FrameworkElement view;
			if (this.DisplayFirstLevelAsWizard)
			{
				WizardPropertyGridView wizard = new WizardPropertyGridView();
				wizard.Initialize(null, current, null);
				view = wizard;
			}
			else
				view = this.CreateTypedView(current);
			view.IsEnabled = !this.IsReadOnly;
			return view;
		}

		/// <summary>
		/// The context's object editors are read off the UI thread (a remote context asks the
		/// server) and added as links above the view once known.
		/// </summary>
		private FrameworkElement WithObjectEditors(IContextProvider current, FrameworkElement view)
		{
			if (!this.DisplayObjectEditors)
				return view;
			StackPanel links = new StackPanel { Orientation = Orientation.Horizontal };
			SilverDispatcher.StartSafeThread(() =>
			{
				EditorInformation[] editors = current.GetObjectEditors().Editors ?? new EditorInformation[0];
				SilverDispatcher.Send(() =>
				{
					foreach (EditorInformation information in editors)
					{
						HyperlinkButton link = new HyperlinkButton { Content = information.Name, Margin = new Thickness(4, 2, 4, 2) };
						link.Click += (s, e) => NorbeTix.UI.Core.ObjectEditorHelper.Execute(information, this.GetProvidedStuff<NorbeTix.UI.Contexts.ISilverContext>(), current);
						links.Children.Add(link);
					}
				});
			});
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(links, Dock.Top);
			panel.Children.Add(links);
			panel.Children.Add(view);
			return panel;
		}

		private void ShowView(FrameworkElement view)
		{
			if (!this.ShowOkCancelButtons)
			{
				this.Content = view;
				return;
			}
			Button ok = new Button { Content = "OK", MinWidth = 60, Margin = new Thickness(4), IsDefault = true };
			Button cancel = new Button { Content = "Cancel", MinWidth = 60, Margin = new Thickness(4), IsCancel = true };
			ok.Click += (s, e) => this.EndEdit(true);
			cancel.Click += (s, e) => this.EndEdit(false);
			StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(ok);
			buttons.Children.Add(cancel);
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(buttons, Dock.Bottom);
			panel.Children.Add(buttons);
			panel.Children.Add(view);
			this.Content = panel;
		}
	}
}
