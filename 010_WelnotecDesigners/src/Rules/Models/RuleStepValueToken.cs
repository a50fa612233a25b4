/*
 * Edits a rule step's value token in an embedded property grid. CreateView builds a tab-style
 * ContextEditor without OK/Cancel buttons. Its context comes from a RuleStepContextBuilder,
 * wrapped so that the Output Overrides branch is hidden. ViewClosed then commits the grid's edits
 * as saved.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Rules.Models
{
    public sealed class RuleStepValueToken : RuleStepToken
    {
        public RuleStepValueToken(RuleStepModel item)
            : base(item)
        {
        }

        protected override UIElement CreateView(bool wizardMode, string ruleSessionId, string ruleStepId)
        {
            ContextEditor pgrid =
                new ContextEditor
                {
                    ShowOkCancelButtons = false,
                    DisplayObjectEditors = false,
                    EditorType = DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.Tab,
                    Margin = new Thickness(12.5, 12.5, 12.5, 12.5)
                };
            pgrid.SetContextBuilder(new RuleStepContextBuilder(ruleSessionId, ruleStepId, false, WrapContext));
            return pgrid;
        }

        protected override void ViewClosed(UIElement view, bool wizardMode, bool nextClicked)
        {
            if (view is ContextEditor)
            {
                // Focus moves to the root control before the context is told that its edits are
                // saved.
                UIElement root = Application.Current.RootVisual as UIElement;
                Control rootControl = root as Control;
                if (rootControl != null)
                    rootControl.Focus();

                IContextProvider provider = ((ContextEditor)view).Context;
                if (provider != null)
                    provider.EditComplete(EditCompleteType.Saved);
            }
        }

        /// <summary>
        /// Every context the builder produces passes through FilterContextProvider, which decides
        /// which property paths remain visible.
        /// </summary>
        private static IContextProvider WrapContext(IContextProvider provider)
        {
            return new FilteredContextProvider(FilterContextProvider, provider, true);
        }

        private static bool FilterContextProvider(IContextProvider provider, string[] path)
        {
            // A null or empty path is the context root, and it is always kept.
            if (path == null || path.Length == 0)
                return true;

            // Only the top-level "Output Overrides" entry and everything under it are filtered
            // out. Returning true keeps a path.
            if (path[0] == "Output Overrides")
                return false;

            return true;
        }
    }
}
