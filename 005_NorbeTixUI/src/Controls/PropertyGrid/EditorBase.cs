/*
 * Base control for property-grid editors. Subclasses override ReadValue, SubmitValue and
 * ConfigurationDataChanged, and move data with GetValue and SetValue, which turn failures into
 * validation issues. Initialize must run first: it builds the context wrapper, loads the issues,
 * subscribes to the provider's NodeChanged and BeforeSubmit, and reads the value. A NodeChanged
 * for this editor's path queues a re-read, an issue refresh and a configuration update on the
 * dispatcher. BeforeSubmit runs SubmitValue on the UI thread, and Dispose removes both
 * subscriptions and drops the context.
 */
namespace NorbeTix.UI.Controls.PropertyGrid {
	using System;
	using System.Windows.Controls;
	using DecisionsFramework;
	using DecisionsFramework.Design.Properties;
	using NorbeTix.UI.Core;
	using NorbeTix.UI.Providers;
	using System.Windows;

	public class EditorBase : ContentControl, IPropertyEditor, IEditor, System.IDisposable {
		protected PropertyEditorContextWrapper context;
		public bool? IsEditMode;

		private static Log log = new Log("EditorBase");

		/// <summary>
		/// True only while SetValue runs, reset in its finally; subclasses read it through
		/// IsDuringSet.
		/// </summary>
		private bool isDuringSet = false;
		private bool loaded = false;
		private bool focusWhenLoaded = false;

		public EditorBase() {
			this.IsTabStop = false;
			this.Loaded += this.OnEditorBaseLoaded;
		}

		/// <summary>
		/// The focus flag is never cleared, so each later Loaded, such as after the control is
		/// re-added to the tree, focuses it again.
		/// </summary>
		private void OnEditorBaseLoaded(object sender, RoutedEventArgs e) {
			this.loaded = true;
			if (this.focusWhenLoaded) this.Focus();
		}

		protected override void OnGotFocus(RoutedEventArgs e) {
			base.OnGotFocus(e);
			// When a ScrollViewer is provided from the surrounding tree, the focused editor is
			// scrolled into view; with none, nothing scrolls.
			ScrollViewer scrollViewer = this.GetProvidedStuff<ScrollViewer>();
			if (scrollViewer != null) scrollViewer.ScrollIntoView(this);
		}

		public void FocusWhenLoaded() {
			this.focusWhenLoaded = true;
			if (this.loaded) this.Focus();
		}

		private string helpMessage = String.Empty;
		public string HelpMessage {
			get {
				return this.helpMessage;
			}
			set {
				// An unchanged message skips rebuilding the tooltip.
				if (this.helpMessage == value) return;
				this.helpMessage = value;
				this.SetToolTip();
			}
		}

		public virtual PropertyEditorLabelPlacement LabelPlacement {
			get {
				return PropertyEditorLabelPlacement.None;
			}
		}

		public virtual void Initialize(IContextProvider provider, PropertyNodeInformation context) {
			// The wrapper has to exist before RefreshInvalidReasons and ReadValue, since both read
			// the provider and path from it.
			this.context = new PropertyEditorContextWrapper(provider, context);

			this.RefreshInvalidReasons();
			
			DecisionsFramework.SL.SilverDispatcher.StartThread(() => {
				provider.NodeChanged += this.OnContextProviderNodeChanged;
				provider.BeforeSubmit += this.OnContextProviderSubmitting;
			});

			this.ReadValue();
		}

		private void SetToolTip() {
			// Null, empty or whitespace-only help removes the tooltip; other text is converted
			// from custom HTML to plain text and wrapped.
			if (!String.IsNullOrWhiteSpace(this.HelpMessage)) {
				var tt = new TextBlock();
				tt.TextWrapping = TextWrapping.Wrap;
				tt.Text = DecisionsFramework.StringUtils.ConvertCustomHtmlToAscii(this.HelpMessage);
				ToolTipService.SetToolTip(this, tt);
			} else ToolTipService.SetToolTip(this, null);
		}

		private void OnContextProviderSubmitting(IContextProvider sender) {
			// SubmitValue always runs on the UI thread: directly if the submit is raised there,
			// otherwise through Send.
			if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread) this.SubmitValue();
			else DecisionsFramework.SL.SilverDispatcher.Send(this.SubmitValue);
		}

		private void OnContextProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args) {
			if (this.context == null) return;
			// Paths are compared element by element, ignoring case, so [Name] matches [name];
			// changes to other properties are ignored.
			if (!DecisionsFramework.Utilities.ArrayUtilities.AreEqual(args.Path, this.context.PropertyPath, (string a, string b) => String.Compare(a, b, StringComparison.InvariantCultureIgnoreCase) == 0)) return;
			if (!(args.Node is ContextPropertyNode)) return;
			// The stored node is replaced even for a removal, but only other events trigger a
			// refresh.
			this.context.EditorContext.PropertyNode = (ContextPropertyNode)args.Node;
			if (!(args.EventType == ContextProviderEventType.NodeRemoved)) {
				// ShouldReadValue is asked when the queued call runs, not when the event arrives.
				DecisionsFramework.SL.SilverDispatcher.Send(() => { if (this.ShouldReadValue()) this.ReadValue(); });
				DecisionsFramework.SL.SilverDispatcher.Send(this.RefreshInvalidReasons);
				DecisionsFramework.SL.SilverDispatcher.Send(this.ConfigurationDataChanged);
			}
		}

		/// <summary>
		/// Whether a change of the property made elsewhere may be read into the editor now (editors
		/// being typed into return false, so a refresh does not overwrite the typing).
		/// </summary>
		protected virtual bool ShouldReadValue() { return true; }

		public virtual void ReadValue() { }
		public virtual void SubmitValue() { }
		public virtual void ConfigurationDataChanged() { }

		public event ContextPopupHandler ContextPopup;
		protected void OnContextPopup(ContextBuilder builder) {
			if (this.ContextPopup != null) this.ContextPopup(this, new ContextPopupArgs(builder));
		}
		public virtual void ContextPopupClosed(bool confirmed, IContextProvider context) { }

		private ValidationIssue[] issues = null;
		public ValidationIssue[] InvalidReasons {
			get {
				// Never returns null; before any issues are set, an empty array is returned.
				return issues == null? new ValidationIssue[0] : issues;
			}
			protected set {
				// An equal array raises nothing. Otherwise, InvalidReasonsChanged is raised
				// through the dispatcher with this editor as sender.
				if (DecisionsFramework.Utilities.ArrayUtilities.AreEqual(this.issues, value)) return;
				this.issues = value;
				if (this.InvalidReasonsChanged != null) DecisionsFramework.SL.SilverDispatcher.Send(
					(EditorBase s, EventArgs e) => {
						this.InvalidReasonsChanged(s, e);
					}, 
					this, 
					EventArgs.Empty
				);
			}
		}

		public event EventHandler InvalidReasonsChanged;

		protected void RefreshInvalidReasons() {
			// Needs the context set by Initialize; after Dispose it is null and this call fails.
			this.InvalidReasons = context.ContextProvider.GetInvalidReasons(context.PropertyPath);
		}

		/// <summary>
		/// On a failed read the error is logged and replaces all current issues with one High
		/// issue; the caller gets null, the same as an unset value.
		/// </summary>
		protected object GetValue() {
			try {
				return context.ContextProvider.GetValue(context.PropertyPath);
			} catch (Exception ex) {
				log.LogError(this, ex, "Could not get value.");
				this.InvalidReasons = new ValidationIssue[]{ new ValidationIssue(null, "Could not get value.", ex.ToString(), BreakLevel.High) };
				return null;
			}
		}

		protected T GetValue<T>() {
			return GetValue<T>(true);
		}

		/// <summary>
		/// The value as T (default(T) for null or another type); with reportErrors false a failed read
		/// is only logged, not shown on the editor.
		/// </summary>
		protected T GetValue<T>(bool reportErrors) {
			// With reportErrors false, a failed read is only logged and the current issues stay as
			// they are.
			if (!reportErrors) {
				try {
					object current = context.ContextProvider.GetValue(context.PropertyPath);
					return current is T ? (T)current : default(T);
				} catch (Exception ex) {
					log.LogError(this, ex, "Could not get value.");
					return default(T);
				}
			}
			try {
				object value = this.GetValue();
				// The type test does no conversion: a stored long 5 read as GetValue<int> gives 0,
				// as does a null.
				return value is T ? (T)value : default(T);
			} catch (Exception ex) {
				log.LogError(this, ex, "Could not get value.");
				this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(null, "Could not get value.", ex.ToString(), BreakLevel.High) };
				return default(T);
			}
		}

		protected void SetValue(object value) { SetValue(value, v => v); }
		/// <summary>
		/// The converter runs first. Unless AlwaysSave is set, the converted value is compared with
		/// the current one by object.Equals and not written when equal. Converter or write failures
		/// are logged and shown as a single High issue.
		/// </summary>
		protected void SetValue(object value, Func<object, object> converter) {
			try {
				isDuringSet = true;
				var convertedValue = converter(value);
				if (!this.AlwaysSave) {
					var currentValue = GetValue();
					if (object.Equals(currentValue, convertedValue)) return;
				}
				context.ContextProvider.SetValue(context.PropertyPath, convertedValue);
			} catch (Exception ex) {
				log.LogError(this, ex, "Could not set value.");
				this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(null, "Could not set value.", ex.ToString(), BreakLevel.High) };
			} finally {
				isDuringSet = false;
			}
		}

		protected bool IsDuringSet { get { return isDuringSet; } }

		/// <summary>
		/// When true, every SetValue writes, even if the value is unchanged.
		/// </summary>
		protected bool AlwaysSave { get; set; }

		/// <summary>
		/// Dispose(false) does nothing here, so the finalizer never touches the provider.
		/// </summary>
		~EditorBase() {
			Dispose(false);
		}

		/// <summary>
		/// Explicit implementation: callers must go through IDisposable to reach it.
		/// </summary>
		void System.IDisposable.Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Overrides should call this base method so the provider subscriptions are removed; a
		/// second call finds context null and does nothing.
		/// </summary>
		protected virtual void Dispose(bool isDisposing) {
			if (isDisposing) {
				if (this.context != null) {
					if (this.context.ContextProvider != null) {
						this.context.ContextProvider.NodeChanged -= this.OnContextProviderNodeChanged;
						this.context.ContextProvider.BeforeSubmit -= this.OnContextProviderSubmitting;
					}
					this.context = null;
				}
			}
		}
	}
}
