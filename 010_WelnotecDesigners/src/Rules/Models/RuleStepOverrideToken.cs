/*
 * The editor token for a step's output override. It shows a property-grid ContextEditor whose
 * context is filtered down to the "Output Overrides" category. Once the builder creates the
 * context, it tries to switch OverrideOutputValue on. When the editor closes, it returns keyboard
 * focus to the root control and tells the context that editing is complete.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers.Rules.Editors;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core;
using DecisionsFramework.ServiceLayer.Actions.Common;
using ApplicationCore = System.Windows.Application;

namespace Welnotec.Designers.Rules.Models
{
    public class RuleStepOverrideToken : RuleStepToken
    {
        public RuleStepOverrideToken(RuleStepModel model) : base(model)
        {
        }

        #region RuleStepToken Overrides

        protected override UIElement CreateView(bool wizardMode, string ruleSessionId, string ruleStepId)
        {
            // Create PropertyGrid's ContextEditor.
            ContextEditor view = new ContextEditor()
            {
                ShowOkCancelButtons = false,
                DisplayObjectEditors = false,
                EditorType = default(PropertyEditorType),
                Margin = new Thickness(12.5),
            };

            // First create the ContextProvider.
            ContextBuilder builder = new RuleStepContextBuilder(ruleSessionId, ruleStepId, false, WrapContext);
            // WrapContext is passed to the builder so the context it produces is wrapped in the
            // override-only filter.
            view.SetContextBuilder(builder);

            builder.ContextCreated += OnBuilderContextCreated;

            return view;
        }

        private void OnBuilderContextCreated(object sender, EventArgs e)
        {
            ContextBuilder builder = sender as ContextBuilder;
            if (builder != null)
            {
                // The handler detaches itself, so the override switch is attempted only once per
                // builder.
                builder.ContextCreated -= OnBuilderContextCreated;

                // Any exception from SetValue is swallowed, so the editor still opens when the
                // override cannot be switched on.
                IContextProvider context = builder.Context;
                if (context != null)
                {
                    // Try to switch the output value override on.
                    try { context.SetValue(new string[] { "Output Overrides", "OverrideOutputValue" }, true); }
                    catch { }
                }
            }
        }

        protected override void ViewClosed(UIElement view, bool wizardMode, bool nextClicked)
        {
            // Views of any other type are ignored.
            if (view is ContextEditor)
            {
                // Set the keyboard focus back to ourselves in case they click again.
                if (ApplicationCore.Current.RootVisual is Control)
                    ((Control)ApplicationCore.Current.RootVisual).Focus();

                // Tell the context that we're done.
                IContextProvider provider = ((ContextEditor)view).Context;
                if (provider != null)
                    provider.EditComplete(EditCompleteType.Complete);
            }
        }

        #endregion

        #region Private Methods

        private static IContextProvider WrapContext(IContextProvider provider)
        {
            // The FilterContextProvider predicate decides, for each property path, whether it is
            // shown.
            return new FilteredContextProvider(FilterContextProvider, provider, true);
        }

        private static bool FilterContextProvider(IContextProvider provider, string[] path)
        {
            // An empty or null path is the root and passes. Otherwise only paths starting with
            // "Output Overrides" pass: {"Output Overrides", "OverrideOutputValue"} is shown and
            // {"Inputs", "X"} is hidden.
            if (path == null || path.Length == 0) return true;
            else if (path[0] != "Output Overrides") return false;
            else return true;
        }

        #endregion
    }
}
