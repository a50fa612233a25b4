using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.SL;
using NorbeTix.UI.Core;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// Edits the context a ContextBuilder makes: once the builder reports it, a property grid for
	/// it is shown. Enter accepts (submitting the context) and Escape cancels the edit
	/// (DialogResult true / false); then EditComplete is raised and the window or dialog whose
	/// content the editor is closes with that result. Changes to the context are reported by
	/// EditedContextGotDirty.
	/// </summary>
	public partial class ContextEditor : ContentControl
	{
		private ContextBuilder builder;

		public ContextEditor()
		{
			this.EditorType = PropertyEditorType.Property;
			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = VerticalAlignment.Stretch;
			this.KeyUp += (s, e) =>
			{
				// Enter in a multi-line text box is a new line there.
				TextBox multiLine = e.OriginalSource as TextBox;
				if (e.Key == System.Windows.Input.Key.Enter && multiLine != null && multiLine.AcceptsReturn)
					return;
				if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Escape)
					this.EndEdit(e.Key == System.Windows.Input.Key.Enter);
			};
		}

		public PropertyEditorType EditorType { get; set; }

		/// <summary>
		/// How an accepted edit is reported to the context (OK unless the host's context listens
		/// for another type, as the row dialogs do for Complete).
		/// </summary>
		public EditCompleteType AcceptedEditType { get; set; } = EditCompleteType.OK;

		/// <summary>
		/// How the edit ended: true accepted, false cancelled, null not ended.
		/// </summary>
		public bool? DialogResult { get; set; }

		/// <summary>
		/// The context being edited (null until the builder made it).
		/// </summary>
		public IContextProvider Context
		{
			get { return this.builder == null ? this.context : this.builder.Context; }
			set { this.SetContext(value); }
		}

		public event EventHandler EditComplete;

		/// <summary>
		/// Raised when a value of the edited context changed.
		/// </summary>
		public event EventHandler EditedContextGotDirty;

		/// <summary>
		/// Ends the edit: the context is told how it ended (an accepted edit, AcceptedEditType, is
		/// submitted to it; a cancelled one is not) and its AfterEditComplete handlers hear it; then
		/// EditComplete is raised.
		/// </summary>
		public void EndEdit(bool confirmed)
		{
			if (confirmed && this.RefusesCommit())
				return;
			this.DialogResult = confirmed;
			IContextProvider context = this.Context;
			if (confirmed && context != null)
			{
				if (context.IsAsync && SilverDispatcher.IsOnUIThread)
				{
					SilverDispatcher.StartThread(() =>
					{
						context.EditComplete(this.AcceptedEditType);
						SilverDispatcher.Send(this.OnEditComplete);
					});
					return;
				}
				context.EditComplete(this.AcceptedEditType);
			}
			else if (context != null)
				context.EditComplete(EditCompleteType.Cancel);
			this.OnEditComplete();
		}

		/// <summary>
		/// Starts making the context to edit; the editor fills in once it exists.
		/// </summary>
		public void SetContextBuilder(ContextBuilder builder)
		{
			if (this.builder != null)
			{
				this.builder.ContextCreated -= this.OnContextCreated;
				if (this.builder.Context != null)
					this.builder.Context.NodeChanged -= this.OnContextNodeChanged;
			}
			this.builder = builder;
			this.Content = null;
			if (builder == null)
				return;
			builder.ContextCreated += this.OnContextCreated;
			builder.CreateContext();
		}

		private void OnContextCreated(object sender, EventArgs e)
		{
			if (sender != this.builder)
				return;
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(this.OnContextCreated, sender, e);
				return;
			}
			IContextProvider context = this.builder.Context;
			if (context == null)
				return;
			context.NodeChanged += this.OnContextNodeChanged;
			this.ShowContext(context);
		}

		private void OnContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
		{
			if (this.EditedContextGotDirty == null)
				return;
			if (SilverDispatcher.IsOnUIThread)
				this.EditedContextGotDirty(this, EventArgs.Empty);
			else
				SilverDispatcher.Send(() => this.EditedContextGotDirty(this, EventArgs.Empty));
		}

		protected virtual void OnEditComplete()
		{
			if (this.EditComplete != null)
				this.EditComplete(this, EventArgs.Empty);
			ISilverWindow window = this.Parent as SilverChildWindow;
			if (window == null)
			{
				NorbeTix.UI.Controls.Layers.SilverWindowBase layer = NorbeTix.UI.Controls.Layers.SilverWindow.FindWindow(this);
				window = layer != null && layer.Content == this ? layer : null;
			}
			if (window != null)
				window.Close(this.DialogResult);
		}
	}
}
