/*
 * A drop-down property control for picking a report viewer tab. The first time its button is
 * clicked, it creates a ReportViewerTabSelectorDialog and then reuses it on every later open.
 * Before each open, the dialog is re-initialized with the stored provider and context. A pick from
 * the dialog is written back through the provider at the context's NodePath, and the drop-down
 * closes. DisplayValue turns a stored value into label text, and caches it so the label can be
 * drawn once the template is applied.
 */
namespace Welnotec.Components.Page.ReportViewer.Editors
{
	public partial class ReportViewerTabSelector : NorbeTix.UI.Controls.SilverDropDown
	{
		private ReportViewerTabSelectorDialog dialog = null;
		private System.Windows.Controls.Primitives.ToggleButton dropDownButton = null;
		private System.Windows.Controls.TextBlock label = null;

		private DecisionsFramework.Design.Properties.IContextProvider currentProvider = null;
		private NorbeTix.UI.Controls.PropertyGrid.PropertyNodeInformation currentContext = null;
		private string lastValue = null;

		public ReportViewerTabSelector()
		{
			this.InitializeComponent();

		}

		/// <summary>
		/// Initializes the content.
		/// </summary>
		protected override void InitializeContent()
		{
			base.InitializeContent();

			// Positioning settings read by the SilverDropDown base: the popup aligns to the top
			// right with no left or top offset and matches this control's width.
			this.offsetLeft = double.NaN;
			this.offsetTop = double.NaN;
			this.offsetRight = 0;
			this.offsetBottom = 1;
			this.verticalAlignment = System.Windows.VerticalAlignment.Top;
			this.horizontalAlignment = System.Windows.HorizontalAlignment.Right;
			this.makeSameWidth = true;
		}

		/// <summary>
		/// Gets the content element.
		/// </summary>
		/// <value>The content element.</value>
		protected override System.Windows.FrameworkElement ContentElement
		{
			get { return this.dialog; }
		}

		/// <summary>
		/// Gets the root element.
		/// </summary>
		/// <value>The root element.</value>
		protected override System.Windows.FrameworkElement RootElement
		{
			get { return this; }
		}

		/// <summary>
		/// Called when [apply template].
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Detaches the handler from any previous button so that applying the template again
			// does not leave duplicate click handlers.
			if (this.dropDownButton != null)
				this.dropDownButton.Click -= this.OnDropDownButtonClick;
			this.dropDownButton = this.GetTemplateChild("PART_DropDownButton") as System.Windows.Controls.Primitives.ToggleButton;
			if (this.dropDownButton != null)
				this.dropDownButton.Click += this.OnDropDownButtonClick;

			// The label may be missing from the template; DisplayValue then only caches the value.
			this.label = this.GetTemplateChild("PART_Label") as System.Windows.Controls.TextBlock;
			this.UpdateLabel();
		}

		private void UpdateLabel()
		{
			this.DisplayValue(this.lastValue);
		}

		#region Event handling

		/// <summary>
		/// Called when [drop down button click].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
		private void OnDropDownButtonClick(object sender, System.Windows.RoutedEventArgs e)
		{
			// The same button toggles the drop-down: it opens when hidden and closes when shown.
			if (!this.shown)
			{
				this.OnBeforeShowDialog();
				this.OpenDropDown();
			}
			else
			{
				this.CloseDropDown();
			}
		}

		/// <summary>
		/// Called when [before show dialog].
		/// </summary>
		private void OnBeforeShowDialog()
		{
			// The dialog and its ItemSelected subscription are created once and kept for the
			// control's lifetime.
			if (this.dialog == null)
			{
				this.dialog = new ReportViewerTabSelectorDialog();
				this.dialog.ItemSelected += this.OnDialogItemSelected;
			}

			this.dialog.Initialize(this.currentProvider, this.currentContext);
		}

		/// <summary>
		/// Called when [dialog item selected].
		/// </summary>
		/// <param name="value">The item.</param>
		private void OnDialogItemSelected(string value)
		{
			// Without a provider the pick is not stored, but the drop-down still closes.
			if (currentProvider != null)
				currentProvider.SetValue(currentContext.NodePath, value);

			// make sure its closed
			if (shown)
				this.CloseDropDown();
		}

		#endregion

		internal void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, NorbeTix.UI.Controls.PropertyGrid.PropertyNodeInformation context)
		{
			this.currentProvider = provider;
			this.currentContext = context;

			if (dialog != null)
				dialog.Initialize(provider, context);
		}

		/// <summary>
		/// Maps a stored value to label text. For example, "[Matrix]" shows as "Matrix", and
		/// "|CHART|Revenue" shows as "Chart: Revenue".
		/// </summary>
		internal void DisplayValue(string value)
		{
			// store this so when the UpdateLabel() gets called later it can update
			this.lastValue = value;

			if (this.label == null)
				return;

			if (value != null)
			{
				// Everything after the first "|CHART|" marker is the chart name.
				if (value.Contains("|CHART|"))
				{
					this.label.Text = string.Format("Chart: {0}", value.Substring(value.IndexOf("|CHART|") + "|CHART|".Length));
				}
				else if (value == "[Designer Default]")
				{
					this.label.Text = "Use Designer Settings";
				}
				else if (value == "[Default]")
				{
					this.label.Text = "Current View";
				}
				// This starts a second if chain. The chart, designer-default and default values
				// match none of its tests, so their text stands. A non-null value matched by
				// neither chain leaves the previous label text unchanged.
				if (value == "[Data Grid]")
				{
					this.label.Text = "Data";
				}
				else if (value == "[Matrix]")
				{
					this.label.Text = "Matrix";
				}
				else if (value == "[Blurb]")
				{
					this.label.Text = "Blurb";
				}
				else if (value == "[Text]")
				{
					this.label.Text = "Text";
				}
				else if (value == "[Cells]")
				{
					this.label.Text = "Cells";
				}
				else if (value == "[Calendar]")
				{
					this.label.Text = "Calendar";
				}
			}
			else
			{
				// A null value clears the label.
				this.label.Text = string.Empty;
			}
		}
	}
}
