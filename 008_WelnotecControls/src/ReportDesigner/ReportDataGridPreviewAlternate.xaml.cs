/*
 * Report row preview whose actions area height is set by a splitter and kept in step with
 * ActionHeight in both directions. Refreshes fill the rich text box and the actions grid.
 */
using System.Windows;
using System.Windows.Input;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Controls.ReportDesigner;

public partial class ReportDataGridPreviewAlternate : ReportRowView
{
	public ReportDataGridPreviewAlternate()
	{
		InitializeComponent();
		// ShowActions is checked only once here, so the splitter handler is attached only if
		// actions are shown at construction time.
		if (this.ShowActions)
		{
			this.horizontalSplitter.MouseLeftButtonUp += OnSplitterMouseLeftButtonUp;
		}
	}

	protected override void RefreshPreview()
	{
		this.RefreshText(this.rich);
		this.RefreshActions(this.gridActions);
	}

	protected override void OnActionHeightChanged()
	{
		if (this.ShowActions)
		{
			// Carries a new ActionHeight into the splitter row as a pixel height.
			this.rowDefinitionForSplitter.Height = new GridLength(ActionHeight);
		}
	}

	private void OnSplitterMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		// After a drag, the row height is copied back into ActionHeight. This re-enters
		// OnActionHeightChanged with the same value before the owner is told that properties
		// changed.
		ActionHeight = this.rowDefinitionForSplitter.Height.Value;
		if (this.PropertiesChangedActionHandler != null)
			this.PropertiesChangedActionHandler();
	}
}
