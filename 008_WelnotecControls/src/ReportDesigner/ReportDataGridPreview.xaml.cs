/*
 * Report row preview that draws the row's description into the rich text box and its actions into
 * gridActions whenever the base class asks for a refresh. ShowRightSidePreview rearranges
 * gridPreview into a star-sized description row above an auto-sized actions row of fixed height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DecisionsFramework.Design.Form;

namespace Welnotec.Controls.ReportDesigner;

public partial class ReportDataGridPreview : ReportRowView
{
	public ReportDataGridPreview()
	{
		// Required to initialize variables
		InitializeComponent();
	}

	protected override void RefreshPreview()
	{
		this.RefreshText(this.rich);
		this.RefreshActions(this.gridActions);
	}

	/// <summary>
	/// Each call appends two more row definitions to gridPreview, so calling it again adds further
	/// rows while the borders stay in rows 0 and 1.
	/// </summary>
	public void ShowRightSidePreview(double actionHeight)
	{
		RowDefinition rowDefinition = new RowDefinition();
		rowDefinition.Height = new GridLength(1, GridUnitType.Star);
		gridPreview.RowDefinitions.Add(rowDefinition);

		RowDefinition rowDefinition1 = new RowDefinition();
		rowDefinition1.Height = new GridLength(1, GridUnitType.Auto);
		gridPreview.RowDefinitions.Add(rowDefinition1);

		borderViewData.SetValue(Grid.RowProperty, 0);
		borderViewData.SetValue(Grid.ColumnProperty, 0);
		// The description border loses its outline, and the actions border rounds only its bottom
		// corners, so the two form one shape stacked top to bottom.
		borderViewData.BorderThickness = new Thickness(0);

		borderActions.Height = actionHeight;
		borderActions.CornerRadius = new CornerRadius(0, 0, 4, 4);
		borderActions.SetValue(Grid.RowProperty, 1);
		borderActions.SetValue(Grid.ColumnProperty, 0);
		gridActions.Margin = new Thickness(1);
	}

	public void SetFocusOnRichTextBox()
	{
		this.rich.Focus();
	}
}
