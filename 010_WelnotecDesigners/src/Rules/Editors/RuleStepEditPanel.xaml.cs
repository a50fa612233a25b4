/*
 * Shows a rule step and adds one button for each command offered by the step's parent group. Each
 * button keeps its command in Tag. A click runs the command's action at once, or first asks a
 * yes/no question when the command has a confirm message. In that case the command is carried in
 * the dialog's Tag so the answer handler can find it. Dispose drops the model and all button tags.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Themes;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Editors
{
    public partial class RuleStepEditPanel : ContentControl
    {
        private RuleStepModel model = null;

        public RuleStepEditPanel(RuleStepModel model)
        {
            if (model == null) throw new System.ArgumentNullException("model");
            this.model = model;
            InitializeComponent();

            // Buttons come from the parent group, not the step itself; if the group isn't an
            // IEditableRuleStep, no buttons are added.
            var pMdl = model.ParentGroup as IEditableRuleStep;
            if (pMdl != null)
            {
                var cmds = pMdl.Commands ?? new EditableRuleItemCommand[] { };
                foreach (var cmd in cmds)
                {
                    // Null or unlabeled commands get no button, and commands without an action get
                    // a disabled one.
                    if (cmd == null || string.IsNullOrWhiteSpace(cmd.Label)) continue;
                    var btn = new System.Windows.Controls.Button();
                    btn.Content = cmd.Label;
                    btn.Tag = cmd;
                    btn.IsEnabled = cmd.CommandAction != null;
                    btn.Margin = new Thickness(0, 5, 0, 5);
                    btn.ClickMode = System.Windows.Controls.ClickMode.Release;
                    btn.Click += OnCommandButtonClick;
                    ThemeManager.SetStyleKey(btn, "Button");
                    this.stack.Children.Add(btn);
                }
            }
        }

        private void OnCommandButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var btn = sender as System.Windows.Controls.Primitives.ButtonBase;
            if (btn != null)
            {
                var cmd = btn.Tag as EditableRuleItemCommand;
                if (cmd != null && cmd.CommandAction != null)
                {
                    if (string.IsNullOrWhiteSpace(cmd.ConfirmMessage)) cmd.CommandAction.Invoke();
                    else MessageDialog.Question(cmd.ConfirmMessage,
                                                MessageDialogButton.YesNo,
                                                OnButtonConfirmation).Tag = cmd;
                }
            }
        }

        private void OnButtonConfirmation(MessageDialogBase sender, MessageDialogEventArgs args)
        {
            var cmd = sender == null ? null : sender.Tag as EditableRuleItemCommand;
            // Runs only on Yes, and checks the action again because it is read from the command
            // when the answer arrives.
            if (cmd != null && cmd.CommandAction != null && args.MessageDialogResult == MessageDialogButton.Yes)
            {
                cmd.CommandAction.Invoke();
            }
        }

        internal void Dispose()
        {
            model = null;
            foreach (var btn in this.stack.Children.OfType<Button>()) btn.Tag = null;
        }
    }
}
