/*
 * Wraps a rule debug event with a display label, which ToString returns for lists. A
 * step-executing event reads "run: " plus the step name. A step-executed event reads its result, a
 * colon and the step name, so a step Check with result True shows "True: Check". Any other event
 * shows its full type name.
 */
using DecisionsFramework.Design.Flow.Service.Debugging.Events;

namespace Welnotec.Designers.Rules
{
    public sealed class RuleDebugMessageItem
    {
        private RuleDebugEvent message;

        public string Label { get; private set; }

        public RuleDebugMessageItem(RuleDebugEvent message)
        {
            this.message = message;

            if (this.IsStepExecutingEvent)
            {
                var e = (RuleStepExecutingEvent)this.message;
                Label = "run: " + e.RuleStepName;
            }
            else if (this.IsStepExecutedEvent)
            {
                var e = (RuleStepExecutedEvent)this.message;
                Label = e.Result + ": " + e.RuleStepName;
            }
            else Label = this.message.GetType().FullName;
        }

        public override string ToString()
        {
            return Label;
        }

        /// <summary>
        /// These flags let views test the event kind without casting; completed and exception
        /// events get no label of their own.
        /// </summary>
        public bool IsStepExecutingEvent { get { return this.message is RuleStepExecutingEvent; } }
        public bool IsStepExecutedEvent { get { return this.message is RuleStepExecutedEvent; } }
        public bool IsCompletedEvent { get { return this.message is RuleExecutionCompletedEvent; } }
        public bool IsExceptionEvent { get { return this.message is RuleExceptionEvent; } }

        public RuleDebugEvent DebugEvent { get { return this.message; } }
    }
}
