/*
 * Shows one step's debug input and output as HTML in a 640 by 480 child window. The input comes
 * from the run event and the output from the outcome event, with fallback text when either is
 * missing.
 */
using System.Windows;
using NorbeTix.UI.Controls;

using DecisionsFramework.Design.Flow.Service.Debugging;

namespace Welnotec.Designers.Flows.Diagram
{
	public partial class FlowComponentDataDisplay : SilverChildWindow
	{
		public FlowComponentDataDisplay(StepRunEvent start, OutcomeFollowedEvent end)
		{
			InitializeComponent();
			DefaultWindowSize = new Size(640, 480);

			// data
            this.richInput.Html = (start == null) ? "no information about input data" : start.InputData;
            // Only the first outcome's data is shown, and any further outcomes are ignored.
            this.richOutput.Html = (end != null && end.Outcomes != null && end.Outcomes.Length>0) ? end.Outcomes[0].OutcomeData : "no information about output data";
		}

		void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
