/*
 * Wraps one action model for the graph view and derives the flags that a template binds to for
 * backgrounds, connectors and success or failure text, all from the model's Debug properties. The
 * style is chosen once, from the model's debug mode at construction. When any model property whose
 * name starts with "Debug" changes, every derived flag is re-announced and the enclosing graph
 * container, when one is provided, redraws its lines.
 */
using Welnotec.Designers.Rules.Models;
using NorbeTix.UI.Providers;
using System.ComponentModel;
namespace Welnotec.Designers.Rules.Containers
{
    public sealed class ActionGraphView : ActionViewBase
    {
        public ActionGraphView(ActionModel action)
            : base(action)
        {
            // The style is picked here from IsInDebugMode, and nothing in this class assigns it
            // again.
            this.Style = action.IsInDebugMode ? RuleStyles.Graph_Action_DebugStyle : RuleStyles.Graph_Action_Style;
        }

        public bool HasNormalBackground { get { return !this.Model.DebugCurrent && !this.Model.DebugFailure && !this.Model.DebugSuccess; } }
        public bool HasCurrentBackground { get { return this.Model.DebugCurrent && !this.Model.DebugFailure; } }
        public bool HasCurrentPathBackground { get { return this.Model.DebugCurrentPath || (this.Model.DebugCompleted && this.Model.DebugSuccess); } }
        /// <summary>
        /// Failure shows this background whether the step has completed or is current, so
        /// DebugFailure together with either flag is enough.
        /// </summary>
        public bool HasExecutionFailedBackground { get { return (this.Model.DebugCompleted && this.Model.DebugFailure) || (this.Model.DebugCurrent && this.Model.DebugFailure); } }
        /// <summary>
        /// The connector is marked for the current step, steps on the current path, highlighted
        /// successes and failed steps alike.
        /// </summary>
        public bool HasCurrentPathConnector { get { return this.Model.DebugCurrent || this.Model.DebugCurrentPath || this.IsHighlightedSuccess || this.HasExecutionFailedBackground; } }

        /// <summary>
        /// True only for a settled outcome that is off the live path: for example, DebugSuccess
        /// true with DebugCompleted, DebugCurrent and DebugCurrentPath all false gives true.
        /// </summary>
        public bool WasExecuted { get { return !this.Model.DebugCompleted && !this.Model.DebugCurrent && !this.Model.DebugCurrentPath && (this.Model.DebugFailure || this.Model.DebugSuccess); } }

        /// <summary>
        /// Each outcome has a plain and a highlighted variant, split by IsTextHighlighted, so at
        /// most one of each pair is true.
        /// </summary>
        public bool IsFailure { get { return !this.IsTextHighlighted && this.Model.DebugFailure; } }
        public bool IsHighlightedFailure { get { return this.IsTextHighlighted && this.Model.DebugFailure; } }
        public bool IsSuccess { get { return !this.IsTextHighlighted && this.Model.DebugSuccess; } }
        public bool IsHighlightedSuccess { get { return this.IsTextHighlighted && this.Model.DebugSuccess; } }
        public bool IsTextHighlighted { get { return this.HasCurrentBackground || this.HasCurrentPathBackground || this.HasExecutionFailedBackground; } }
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            // The base notifications run first. The guard keeps StartsWith off a null name, and
            // the prefix test covers every Debug property at once.
            if (!string.IsNullOrWhiteSpace(e.PropertyName) && e.PropertyName.StartsWith("Debug"))
            {
                this.OnPropertyChanged("HasNormalBackground");
                this.OnPropertyChanged("HasCurrentBackground");
                this.OnPropertyChanged("HasCurrentPathBackground");
                this.OnPropertyChanged("HasExecutionFailedBackground");
                this.OnPropertyChanged("HasCurrentPathConnector");
                this.OnPropertyChanged("IsTextHighlighted");
                this.OnPropertyChanged("WasExecuted");
                this.OnPropertyChanged("IsFailure");
                this.OnPropertyChanged("IsHighlightedFailure");
                this.OnPropertyChanged("IsSuccess");
                this.OnPropertyChanged("IsHighlightedSuccess");

                // The connector flags depend on debug state, so the lines between actions must be
                // redrawn as well.
                ActionsGraphContainer graphContainer = this.GetProvidedStuff<ActionsGraphContainer>();
                if(graphContainer != null)
                    graphContainer.RefreshLines();
            }
        }
    }
}
