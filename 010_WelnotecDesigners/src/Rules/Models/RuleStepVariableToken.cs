/*
 * Lets the user pick a data path for a rule step's variable token, or edit its converter, through
 * a VariableTokenEditor. A path chosen in the editor goes through SelectNewPath, and so does one
 * still selected when the view closes in select-path mode. SelectNewPath raises DataPathSelected
 * on a background thread, and only while the step model is still in its parent group.
 */
using System;
using System.Linq;
using System.Windows;
using Welnotec.Designers.Rules.Editors;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Rules.Models
{
    public sealed class RuleStepVariableToken : RuleStepToken
    {
        internal event Action<string> DataPathSelected;
        internal Func<string, bool> BeforeDataPathSelected = null;

        public RuleStepVariableToken(RuleStepModel item)
            : base(item)
        {
        }
        protected override UIElement CreateView(bool wizardMode, string ruleSessionId, string ruleStepId)
        {
            // The editor is told whether the step's display data has a converter flow.
            VariableTokenEditor editor = new VariableTokenEditor(ruleSessionId, ruleStepId, model.DisplayData != null && model.DisplayData.HasConverterFlow, false)
            {
                Margin = new Thickness(7.5, 7.5, 7.5, 7.5)
            };
            editor.SelectedPathChanged += editor_SelectedPathChanged;
            return editor;
        }
        private void editor_SelectedPathChanged(VariableTokenEditor sender, string dataPath)
        {
            SelectNewPath(dataPath, false);
        }
        protected override void ViewClosed(UIElement view, bool wizardMode, bool nextClicked)
        {
            if (view is VariableTokenEditor)
            {
                VariableTokenEditor editor = (VariableTokenEditor)view;
                // The handler is removed first so that the closed editor no longer drives path
                // selection.
                editor.SelectedPathChanged -= editor_SelectedPathChanged;

                // Select-path mode takes precedence over converter mode. In converter mode, the
                // property grid's edits are committed as saved.
                if (editor.IsInSelectPathMode && !String.IsNullOrWhiteSpace(editor.SelectedDataPath))
                    SelectNewPath(editor.SelectedDataPath, nextClicked);
                else if (editor.IsInConverterMode)
                {
                    editor.pgrid.Context.EditComplete(DecisionsFramework.Design.Properties.EditCompleteType.Saved);
                }
            }
        }
        private void SelectNewPath(string variableName, bool nextClicked)
        {
            // A model that is null, or is no longer among its parent group's children, has been
            // removed, so the selection is dropped.
            if (model == null ||
                model.ParentGroup == null ||
                model.ParentGroup.Children == null ||
                !model.ParentGroup.Children.Contains(model))
            {
                // Don't do anything if it's gone
            }
            else if (SilverDispatcher.IsOnUIThread)
            {
                // If we're on a UI thread, we still kick this out as a new thread so the window can close before we do a windows popup.
                SilverDispatcher.StartThread(SelectNewPath, variableName, nextClicked);
            }
            else
            {
                // This branch runs only off the UI thread, either directly or through the
                // re-queued call above. nextClicked is carried along but not read here.
                if (DataPathSelected != null)
                    DataPathSelected(variableName);
            }
        }
    }
}
