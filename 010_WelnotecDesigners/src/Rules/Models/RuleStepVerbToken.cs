/*
 * Lets the user replace a rule step's verb by picking a step in a VerbTokenEditor toolbox. The
 * editor's ToolboxItemSelected goes to SelectNewVerb. SelectNewVerb then hands the chosen step's
 * node path and step id to VerbSelected subscribers from a background thread.
 */
using System;
using System.Windows;
using Welnotec.Designers.Rules.Editors;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.Timber;

namespace Welnotec.Designers.Rules.Models
{
    public sealed class RuleStepVerbToken : RuleStepToken
    {
        public RuleStepVerbToken(RuleStepModel item)
            : base(item)
        {

        }

        protected override UIElement CreateView(bool wizardMode, string ruleSessionId, string ruleStepId)
        {
            VerbTokenEditor editor = new VerbTokenEditor(ruleSessionId, ruleStepId)
            {
                Margin = new Thickness(12.5, 12.5, 12.5, 12.5)
            };
            editor.ToolboxItemSelected += SelectNewVerb;
            return editor;
        }

        private void OnTreeSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
        }

        protected override void ViewClosed(UIElement view, bool wizardMode, bool nextClicked)
        {
            // Only SilverTree views are handled here. A VerbTokenEditor view falls through with no
            // action.
            if (view is SilverTree)
            {
                ((SilverTree)view).SelectedNodeChanged -= OnTreeSelectedNodeChanged;
            }
        }

        private void SelectNewVerb(FlowStepToolboxInformation toolboxInfo)
        {
            // A selection made on the UI thread is re-queued onto a new thread, so subscribers
            // always run off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                // If we're on a UI thread, we still kick this out as a new thread so the window can close before we do a windows popup.
                SilverDispatcher.StartThread(SelectNewVerb, toolboxInfo);
            }
            else
            {
                if (VerbSelected != null)
                    VerbSelected(toolboxInfo.StepNode, toolboxInfo.StepId);
            }
        }

        /// <summary>
        /// The arguments are the toolbox node path of the chosen step and its step id.
        /// </summary>
        internal event Action<string[], string> VerbSelected;
    }
}
