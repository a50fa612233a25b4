/*
 * Holds the state of one flow debug run: its local start time, tracking id, completion flag,
 * latest flow data, the outcome events recorded so far, the currently running step, and an
 * observable list of debug items.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

using Welnotec.Designers.Flows.Diagram;

using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.Design.Flow.Service.Debugging.Events;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow.CoreActivities.Run;

using static Welnotec.Designers.Flows.DebugFlowHost;

namespace Welnotec.Designers.Flows
{
	public class FlowDebugSession
	{
		private DateTime _timeStamp;
		private string _flowTrackingId;
		private bool _isCompleted;

		public FlowDebugSession(string flowTrackingId)
		{
			this.TimeStamp = DateTime.Now;
			this.FlowTrackingId = flowTrackingId;
			this.DoneSteps = new OutcomeFollowedEvent[0];
			this.Messages = new ObservableCollection<FlowDebugItem>();
		}

		public DateTime TimeStamp
		{
			get { return _timeStamp; }
			private set { _timeStamp = value; }
		}
		public string FlowTrackingId
		{
			get { return _flowTrackingId; }
			private set { _flowTrackingId = value; }
		}
		public bool IsCompleted
		{
			get { return _isCompleted; }
			set { _isCompleted = value; }
		}

		public FlowDataUpdateEvent FlowData { get; set; }

		public OutcomeFollowedEvent[] DoneSteps { get; private set; }
		public string RunningStepId { get; set; }

		public string PersistentFolderId { get; set; }

		public ObservableCollection<FlowDebugItem> Messages { get; private set; }

		public FormDebugSurfaceController FormSurface { get; set; }

		// UI ============================

		public string		Description	{ get { return String.Format("Session started at {0}", TimeStamp.ToLongTimeString()); } }

		public void			StepDone		(OutcomeFollowedEvent outcomeEvent)
		{
			// RunningStepId is cleared only when the finished step is the one marked as running. A
			// different running step stays set.
			if (RunningStepId == outcomeEvent.FlowStepId)
				RunningStepId = null;
			// A new array is built on each call, so DoneSteps is never null and keeps the events
			// in call order.
			DoneSteps = DoneSteps.Concat(new OutcomeFollowedEvent[] { outcomeEvent }).ToArray();
		}
	}
}
