/*
 * A property-grid editor whose whole content is a ReportViewerTabSelector stretched to full width.
 * It forwards Initialize to the selector, and on each ReadValue it pushes the current string value
 * to the selector for display.
 */
namespace Welnotec.Components.Page.ReportViewer.Editors
{
	public class ReportViewerTabSelectorEditor : NorbeTix.UI.Controls.PropertyGrid.EditorBase
	{
		private ReportViewerTabSelector selector = null;

		public ReportViewerTabSelectorEditor()
		{
			selector = new ReportViewerTabSelector();

			selector.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			selector.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

			this.Content = selector;
		}

		/// <summary>
		/// Initializes the specified provider.
		/// </summary>
		/// <param name="provider">The provider.</param>
		/// <param name="context">The context.</param>
		public override void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, NorbeTix.UI.Controls.PropertyGrid.PropertyNodeInformation context)
		{
			base.Initialize(provider, context);

			// Lets the selector, and its dialog if one exists, use the provider and context to
			// read the report id and save picks.
			if (this.selector != null)
				this.selector.Initialize(provider, context);
		}

		/// <summary>
		/// Gets the label placement.
		/// </summary>
		/// <value>The label placement.</value>
		public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement
		{
			get
			{
				// The grid's own label is hidden, since the selector shows its own text.
				return NorbeTix.UI.Core.PropertyEditorLabelPlacement.Hidden;
			}
		}

		/// <summary>
		/// Reads the value.
		/// </summary>
		public override void ReadValue()
		{
			base.ReadValue();

			// The read value only changes the selector's label; the dialog's selection is
			// refreshed from the provider when it next opens.
			this.selector.DisplayValue(this.GetValue<string>(false));
		}

	}
}
