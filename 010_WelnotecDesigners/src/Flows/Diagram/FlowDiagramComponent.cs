/*
 * Draws one flow step in the debugger view and tracks whether that step is normal, current or
 * done. The three IsDebug properties all write one nullable field and then call
 * RefreshVisualState, which moves the control to the matching template visual state. Hovering is
 * passed on to the base class only for current or done steps. The root button and move handlers do
 * nothing. The action button opens a window showing the step's run data and followed outcome,
 * taken from the host's current debug session.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Service.Debugging;

namespace Welnotec.Designers.Flows.Diagram
{
    [TemplateVisualState(Name = "Done", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Current", GroupName = "CommonStates")]
    public sealed class FlowDiagramComponent : FlowComponent
    {
        /// <summary>
        /// null means Normal, false means Current and true means Done; all three IsDebug properties
        /// read and write this one field.
        /// </summary>
        private bool? state = null;
        /// <summary>
        /// Name of the visual state last applied. RefreshVisualState compares against it so that
        /// GoToState runs only when the state actually changes.
        /// </summary>
        private string lastState = null;

        public FlowDiagramComponent(string flowSessionId, StepDisplayData displayData)
            : base("FlowDebugger_{0}", flowSessionId, displayData)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A freshly applied template has no state yet, so the empty string is set to make sure
            // the next refresh calls GoToState even when the name is still "Normal".
            lastState = string.Empty;
            RefreshVisualState();
        }

        public bool IsDebugNormal
        {
            get
            {
                return !state.HasValue;
            }
            set
            {
                // Setting the value it already has does nothing. This means assigning false while
                // the step is Current or Done also returns here, without throwing.
                if (this.IsDebugNormal == value)
                    return;
                // Normal can only be turned on, because it is the absence of the other two states.
                // Setting false while the step is already Normal throws.
                if (!value)
                    throw new ArgumentOutOfRangeException("value");
                state = null;
                RefreshVisualState();
            }
        }

        public bool IsDebugCurrent
        {
            get
            {
                return (state.HasValue && !state.Value);
            }
            set
            {
                if (this.IsDebugCurrent == value)
                    return;
                // Clearing Current falls back to Normal (null), not to Done. Setting true replaces
                // Done if that state was set.
                state = value ? false : ((bool?)null);
                RefreshVisualState();
            }
        }

        public bool IsDebugDone
        {
            get
            {
                return (state.HasValue && state.Value);
            }
            set
            {
                if (this.IsDebugDone == value)
                    return;
                // Clearing Done falls back to Normal, so the step never moves straight from Done
                // to Current through this setter.
                state = value ? true : ((bool?)null);
                RefreshVisualState();
            }
        }

        private void RefreshVisualState()
        {
            string vsName = "Normal";
            if (state.HasValue)
                vsName = state.Value ? "Done" : "Current";
            if (this.lastState != vsName)
                VisualStateManager.GoToState(this, (this.lastState = vsName), true);
        }

        protected override void OnRootMouseEnter(object sender, MouseEventArgs e)
        {
            // Normal steps have no run data, so hover effects are suppressed for them.
            if (!IsDebugDone && !IsDebugCurrent)
                return;
            base.OnRootMouseEnter(sender, e);
        }

        protected override void OnRootMouseLeave(object sender, MouseEventArgs e)
        {
            base.OnRootMouseLeave(sender, e);
        }
        protected override string ActionButtonStyleKey
        {
            get
            {

                return "FlowDesigner.FlowComponent.StepDataButton";
            }
        }
        protected override double ActionButtonSize
        {
            get
            {
                return 23;
            }
        }
        protected override void OnActionsButtonClick(object sender, RoutedEventArgs e)
        {
            // The debugger host is looked up through the provider chain from this control; if it
            // is not found, the user gets an error and no window opens.
            DebugFlowHost host = NorbeTix.UI.Providers.Extenders.GetProvidedStuff<DebugFlowHost>(this);
            if (host == null)
            {
                MessageDialog.Error("Could not find flow debugger.");
                return;
            }
            FlowDebugSession session = host.CurrentSession;
            if (session == null)
            {
                MessageDialog.Error("No current debug session found.");
                return;
            }
            // A null message list is treated as empty, so both lookups below simply find nothing.
            FlowDebugItem[] allMessages = (session.Messages ?? new System.Collections.ObjectModel.ObservableCollection<FlowDebugItem>()).ToArray();
            // Takes the first matching event for this step. Either event can be null if the step
            // has not run, and both are passed to the display as they are.
            StepRunEvent stepRunEvent = allMessages.Select(i => i.DebugEvent).OfType<StepRunEvent>().FirstOrDefault(ev => ev.StepId == FlowStepId);
            OutcomeFollowedEvent outEvent = allMessages.Select(i => i.DebugEvent).OfType<OutcomeFollowedEvent>().FirstOrDefault(ev => ev.FlowStepId == FlowStepId);
            FlowComponentDataDisplay disp = new FlowComponentDataDisplay(stepRunEvent, outEvent);
            disp.WindowTitle = string.Format("Data for: {0}", this.Label);
            disp.Show();

        }

        /// <summary>
        /// These empty overrides keep the base class from acting on clicks and drags on this shape
        /// in the debugger view.
        /// </summary>
        protected override void OnRootMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        protected override void OnRootMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        protected override void OnRootMouseMove(object sender, MouseEventArgs e)
        {
        }

        protected override void OnRootMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        protected override void OnRootMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
