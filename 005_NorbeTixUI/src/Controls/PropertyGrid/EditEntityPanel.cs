namespace NorbeTix.UI.Controls.PropertyGrid {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Ink;
	using System.Windows.Media.Animation;

	public partial class EditEntityPanel : ContentControl {
		
		public EditEntityPanel() {
			this.InitializeComponent();
		}

		/// <summary>
		/// Only this overload subscribes to the editor's events and shows Apply and Close; a panel
		/// made with the parameterless constructor (a layout's placeholder) never raises Closed or
		/// Changed. A null or empty id leaves the context builder unset.
		/// </summary>
		public EditEntityPanel(string contextId) : this() {
			this.buttons.Visibility = Visibility.Visible;
			this.editor.EditComplete += this.OnEditorEditComplete;
			this.editor.EditedContextGotDirty += this.OnEditorContextGotDirty;
			if (!String.IsNullOrEmpty(contextId)) this.ContextID = contextId;

			this.Loaded += (sender, e) => this.editor.Focus();
		}
		
		public event EventHandler Closed;
		public event EventHandler Changed;
		
		public bool Confirmend { get; set; }
		
		public void Close() {
			this.editor.EndEdit(false);
		}

		private void OnEditorEditComplete(object sender, EventArgs e) {
			// Unsubscribes first so a second EditComplete cannot raise Closed twice; a null
			// DialogResult counts as not confirmed.
			this.editor.EditComplete -= this.OnEditorEditComplete;
			this.Confirmend = this.editor.DialogResult ?? false;

			if (this.Closed != null) this.Closed(this, EventArgs.Empty);
		}

		private void OnEditorContextGotDirty(object sender, EventArgs e) {
			if (this.applying) return;
			if (this.Changed != null) this.Changed(this, EventArgs.Empty);
		}

		public string ContextID {
			get {
				return editor.Context.ContextID;
			}
			set {
				// Wraps the remote builder so categories holding a single subcategory are
				// collapsed before the grid sees them.
				editor.SetContextBuilder(new NorbeTix.UI.Controls.PropertyGrid.EditEntityPanelContext.EditEntityPanelContextBuilder(new NorbeTix.UI.Core.RemoteContextBuilder(value, false)));
			}
		}

		private bool applying;

		private void OnButtonApplyClick(object sender, RoutedEventArgs e) {
			// The values the editors push while submitting are announced once, after the submit,
			// as the change the hosts reload on.
			this.applying = true;
			if (editor.Context != null) editor.Context.Submit();
			this.applying = false;
			if (this.Changed != null) this.Changed(this, EventArgs.Empty);
		}

		private void OnButtonCloseClick(object sender, RoutedEventArgs e) {
			this.editor.EndEdit(false);
		}
	}
}
