using System.Windows;
using System.Windows.Controls;


namespace Welnotec.Controls.ReportDesigner;

/// <summary>
/// Used to hold silverlight primitive's resources
/// </summary>
internal partial class ReportDataGridResources : UserControl
{
	/// <summary>
	/// A single shared instance loads the XAML resources once, when the type is first used.
	/// </summary>
	private static ReportDataGridResources instance = new ReportDataGridResources();

	private ReportDataGridResources()
	{
		// Required to initialize variables
		InitializeComponent();
	}

	internal static DataTemplate GridPreviewTemplate
	{
		get
		{
			// The key must match the x:Key given in the XAML resources.
			return (DataTemplate)instance.Resources["GridPreviewTemplate"];
		}
	}
}
