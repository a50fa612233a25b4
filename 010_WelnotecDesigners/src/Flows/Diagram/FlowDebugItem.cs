/*
 * Wraps one flow debug event and gives it a short display label chosen by the event's runtime
 * type. ToString returns that label, and the Is properties let callers branch on the event kind
 * without casting.
 */
using System;

using DecisionsFramework.Design.Flow.Service.Debugging;

namespace Welnotec.Designers.Flows.Diagram
{
	public sealed class FlowDebugItem
	{
		private FlowDebugEvent message;

		public string Label { get; private set; }

		public FlowDebugItem(FlowDebugEvent message)
		{
			this.message = message;

			// The checks run in a fixed order and the first match wins, so an event matching
			// several type tests gets the earliest label.
			if (IsRunEvent)
			{
				var runEvent = (StepRunEvent)this.message;
				Label = String.Format("run: {0}", runEvent.StepName);
			}
			else if (IsOutcomeEvent)
			{
				var outcomeEvent = (OutcomeFollowedEvent)this.message;
				string name = "";
				// Outcome names are joined with commas and no spaces: outcomes A and B give
				// "outcome: A,B". Null or empty outcomes give "outcome: " with nothing after it.
				if (outcomeEvent.Outcomes != null && outcomeEvent.Outcomes.Length > 0)
				{
					name += outcomeEvent.Outcomes[0].OutcomeName;
					for (int i = 1; i < outcomeEvent.Outcomes.Length; i++)
					{
						name += "," + outcomeEvent.Outcomes[i].OutcomeName;
					}
				}
				Label = String.Format("outcome: {0}", name);
			}
			else if (IsCommentEvent)
			{
				Label = "All Flow Data";
			}
			else if (IsPauseEvent)
			{
				var commandEvent = (FlowPausedEvent)this.message;
				Label = "pause";
			}
			else if (IsStopEvent)
			{
				var commandEvent = (FlowStoppedWithInstructionsEvent)this.message;
				Label = "stop";
			}
			else if (IsExceptionEvent)
			{
				var exceptionEvent = (ExceptionEvent)this.message;
				Label = String.Format("error: {0}", exceptionEvent.ExceptionName);
			}
			else
				Label = String.Format("[{0}]", message.GetType().Name);
		}

		public override string ToString()
		{
			return Label;
		}

		public bool IsRunEvent { get { return this.message is StepRunEvent; } }
		public bool IsOutcomeEvent { get { return this.message is OutcomeFollowedEvent; } }
		public bool IsCommentEvent { get { return this.message is FlowMessageEvent; } }
		public bool IsPauseEvent { get { return this.message is FlowPausedEvent; } }
		public bool IsExceptionEvent { get { return this.message is ExceptionEvent; } }
		public bool IsStopEvent { get { return this.message is FlowStoppedWithInstructionsEvent; } }

		public FlowDebugEvent DebugEvent { get { return this.message; } }
	}
}
