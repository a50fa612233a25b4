/*
 * Wraps a ChartInfo as a report designer component. The constructor copies the chart's context ID
 * and title, then builds a bordered text block that shows the title.
 */
using System.Windows.Controls;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Designers.Reports.Core;
using System.Windows;
using System.Windows.Media;

namespace Welnotec.Designers.Reports.Components
{
	public class SilverReportChartElement : ContentControl, ISilverReportComponent, IRemoteContextIDProvider
	{
		public ChartInfo chartInfo;
		public string label;
		private string remoteContextID;

		public SilverReportChartElement(ChartInfo chartInfo)
		{
			this.chartInfo = chartInfo;
			this.RemoteContextID = chartInfo.ObjectContextID;
			// Copied once, so later changes to chartInfo.Title or to this public field do not
			// update the text already built.
			this.label = chartInfo.Title;
			BuildContent();
		}

		#region ISilverReportComponent interface implementation
		public string RemoteContextID
		{
			get { return remoteContextID; }
			set { remoteContextID = value; }
		}

		public string Label
		{
			get { return label; }
		}

		public UIElement View
		{
			get { return this; }
		}
		#endregion

		public ChartType ChartType
		{
			// Read live from chartInfo, unlike the label, which is copied.
			get { return chartInfo.ChartType; }
		}

		private void BuildContent()
		{
			Border border = new Border()
			{
				CornerRadius = new CornerRadius(4),
				BorderThickness = new Thickness(1),
				BorderBrush = new SolidColorBrush(Colors.Black)
			};

			// The block's data context is the chart type, while its text is set directly rather
			// than bound.
			TextBlock textBlock = new TextBlock()
			{
				Text = Label,
				DataContext = chartInfo.ChartType,
				Margin = new Thickness(2),
			};
			border.Child = textBlock;
			Content = border;
		}
	}
}
