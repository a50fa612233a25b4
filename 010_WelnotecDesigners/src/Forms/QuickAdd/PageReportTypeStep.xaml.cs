/*
 * Lets the user pick what kind of report element to add (blurb, chart, data, matrix or text) with
 * radio buttons and routes the choice one of three ways. With no creation info yet, it moves on to
 * a report-selection step. With creation info and a chart choice, it loads chart series on a
 * background thread and then opens a chart-type step. Otherwise it creates the component, and
 * first a new report if needed, adding it through the quick-add context. The static helpers create
 * the report, build the matching part, open the report designer or wizard, and finally call the
 * completion callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.ServiceLayer.Services.Context;
using NorbeTix.UI;
using Welnotec.Components.Page.Charts;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;

namespace Welnotec.Designers.Forms.QuickAdd
{
	public partial class PageReportTypeStep : QuickAddContentStepBase
	{
		private NorbeTix.UI.Forms.FormQuickAddContext context;
		/// <summary>
		/// When null, this step is the first one and a later step chooses the report. When set, the
		/// report is already known and this step finishes the wizard.
		/// </summary>
		private ReportElementCreationInfo creationInfo;

		public PageReportTypeStep(NorbeTix.UI.Forms.FormQuickAddContext context)
			: this(context, null)
		{ }

		internal PageReportTypeStep(NorbeTix.UI.Forms.FormQuickAddContext context, ReportElementCreationInfo creationInfo)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			this.context = context;
			this.creationInfo = creationInfo;
			InitializeComponent();

			// A next step is shown only when no creation info was passed, because that is when the
			// report-selection step must follow.
			HasNextStep = (this.creationInfo == null);
			IsValid = true;
			HasAdvancedButton = this.creationInfo != null;
		}

		public override void Submit(String button)
		{
			// When creation info exists, the same object is edited, so the chart check below sees
			// the radio choice just written. If no radio is checked, any previous Type is kept.
			var elementInfo = this.creationInfo ?? new ReportElementCreationInfo();

			if (rbBlurb.IsChecked.GetValueOrDefault())
				elementInfo.Type = ReportElementCreationType.Blurb;
			else if (rbChart.IsChecked.GetValueOrDefault())
				elementInfo.Type = ReportElementCreationType.Chart;
			else if (rbData.IsChecked.GetValueOrDefault())
				elementInfo.Type = ReportElementCreationType.Data;
			else if (rbMatrix.IsChecked.GetValueOrDefault())
				elementInfo.Type = ReportElementCreationType.Matrix;
			else if (rbText.IsChecked.GetValueOrDefault())
				elementInfo.Type = ReportElementCreationType.Text;

			// Inline Chart stuf, do not create new pages
			if (creationInfo != null && creationInfo.Type == ReportElementCreationType.Chart)
			{
				// Series loading calls a service, so it runs off the UI thread. The result is
				// handed back through Send before the next step is built.
				SilverDispatcher.StartSafeThread(delegate(ReportElementCreationInfo ci)
				{
					var rvc = new ReportViewServiceClient();

					// Without an existing report id there is nothing to read. The empty array
					// leads to Series being null below.
					var series =
						String.IsNullOrWhiteSpace(ci.ExistingId)
						? new ChartSourceForTree[0]
						: rvc.BuildChartsSourcesFromReport(SilverServices.Context, ci.ExistingId, false);

					// Only the first source's series is used. A null or empty result leaves Series
					// null, which CreateElement later replaces with an empty array.
					ci.Series =
						series != null && series.Length > 0
						? series[0].Series
						: null;

					SilverDispatcher.Send(delegate(ReportElementCreationInfo creationInfoParam)
					{
						var output = new PageChartTypeStep(this.context, creationInfoParam);
						InvokeMoveNext(output);
					}, ci);

				}, elementInfo);
			}
			else if (this.creationInfo != null)
			{
				// The wrapper carries the pressed button and this step to the component action.
				NorbeTix.UI.Forms.FormQuickAddContext ctxWrap = new FormQuickAddContextWrapper(this.context, button, this);

				// A new report is created on a background thread, and CreateElement runs
				// afterwards on the dispatcher. An existing id is handled directly. With neither,
				// nothing is added and InvokeCompleted is not called.
				if (elementInfo.CreateNew)
					SilverDispatcher.StartThread(CreateNewReport, button, ctxWrap, elementInfo, new Action<String>(InvokeCompleted));
				else if (!String.IsNullOrWhiteSpace(elementInfo.ExistingId))
					CreateElement(elementInfo.ExistingId, button, ctxWrap, elementInfo, new Action<String>(InvokeCompleted));
			}
			else
			{
				var ntp = new PageReportStep(this.context, elementInfo);
				InvokeMoveNext(ntp);
			}
		}

		internal static void CreateNewReport(String button, NorbeTix.UI.Forms.FormQuickAddContext context, ReportElementCreationInfo creationInfo, Action<String> completeCallback)
		{
			// The new report is created in the designer's own folder under the user-given name.
			// The returned id is used as the registration id.
			var id = SilverServices.ConfigSerivce.CreateReport(SilverServices.Context, context.SilverContext.DesignerInformation.FolderId, creationInfo.NewName);
			// Send returns to the dispatcher so that components and windows are created on the UI
			// thread.
			SilverDispatcher.Send(CreateElement, id, button, context, creationInfo, completeCallback);
		}

		/// <summary>
		/// Matrix and Chart map to their own parts. Every other type, Data included, becomes a
		/// report viewer. Only Text and Blurb change its views; Data keeps the part's default.
		/// </summary>
		internal static void CreateElement(String registrationId, String button, NorbeTix.UI.Forms.FormQuickAddContext context, ReportElementCreationInfo creationInfo, Action<String> completeCallback)
		{
			if (creationInfo.Type == ReportElementCreationType.Matrix)
				context.AddComponentAction(new MatrixPart { ReportId = registrationId });
			else if (creationInfo.Type == ReportElementCreationType.Chart)
			{
				// A custom ChartType is instantiated by reflection. If it is null or not a
				// ChartPart, a plain ChartPart is used instead.
				var part = (creationInfo.ChartType != null ? Activator.CreateInstance(creationInfo.ChartType) as ChartPart : null) ?? new ChartPart();
				part.ChartSource = new ChartDataSource{ ReportId = registrationId, Series = creationInfo.Series ?? new DecisionsFramework.Design.Report.SubcalcFields.SubCalcFieldDefinition[0] };
				context.AddComponentAction(part);
			}
			else
			{
				var part = new ReportViewerPart() { DefaultReportID = registrationId };

				if (creationInfo.Type == ReportElementCreationType.Text)
					part.ReportViews = Views.Text;
				else if(creationInfo.Type == ReportElementCreationType.Blurb)
					part.ReportViews = Views.Blurb;

				context.AddComponentAction(part);
			}

			// Only a newly created report is opened for editing: either in the full designer or,
			// when UseWizard is set, in the wizard titled with its name.
			if (creationInfo.CreateNew)
			{
				if (!creationInfo.UseWizard)
				{
					NorbeTix.UI.LocalServices.LocalServicesHelper.DesignerService.ShowReportDesigner(registrationId);
				}
				else
				{
					var wizard = new Welnotec.Designers.Reports.ReportWizard.ReportWizardScreen(context.SilverContext.DesignerInformation.FolderId, registrationId);
					wizard.WindowTitle = !String.IsNullOrEmpty(creationInfo.NewName) ? "Report : " + creationInfo.NewName : "Report";
					wizard.Show();
				}
			}

			if (completeCallback != null)
				completeCallback(button);
		}

		/// <summary>
		/// Choosing Chart always leads to the chart-type step, so the step never finishes directly
		/// and the advanced button is hidden.
		/// </summary>
		private void OnChartRadioChecked(object sender, RoutedEventArgs e)
		{
			HasAdvancedButton = false;
			HasNextStep = true;
		}
		private void OnChartRadioUnchecked(object sender, RoutedEventArgs e)
		{
			// Restores the flags the constructor set from whether creation info exists.
			HasAdvancedButton = this.creationInfo != null;
			HasNextStep = this.creationInfo == null;
		}
	}
}
