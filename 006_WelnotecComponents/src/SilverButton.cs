/*
 * Renders a button that, at run time, sends the form down one outcome path. When confirmation is
 * on and a message is set, it asks a yes/no question first. The click handler is wired on Loaded,
 * only in the runtime environment, and it looks up the running form surface at click time. The
 * text falls back to the outcome name, which falls back to the component name, and the shown
 * content is refreshed whenever any link of that chain changes. PossibleOutcomeNames reports that
 * single path, and validation requires it not to be blank.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.validation.Rules;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Components
{
    /// <summary>
    /// Button that submits the form along its outcome path, optionally after a yes/no
    /// confirmation. The designer adds one per outcome of the form.
    /// </summary>
    [SilverComponent("Button")]
    public class SilverButton : ContentButtonBase<Button>, ISilverFormOutcomePathProvider, ISilverFormCustomDefaultName
    {
        private string text;
        private string outcomePathName;
        private bool needsConfirm;
        /// <summary>
        /// Starts empty rather than null; a blank message makes the click submit without asking,
        /// even with NeedsConfirm on.
        /// </summary>
        private string confirmMessage = string.Empty;

        public SilverButton()
            : base(new Size(100, 25))
        {
            // Wiring waits for Loaded, where the environment state is read; outside run time no
            // click handler is attached.
            this.Loaded += OnSilverButtonLoaded;
        }

        private void OnSilverButtonLoaded(object sender, RoutedEventArgs e)
        {
            // Clicks submit only at run time; handlers are swapped so a second Loaded adds none.
            TypedContent.Click -= OnButtonClick;
            if (this.EnvironmentState == SilverEnvironmentState.Runtime)
                TypedContent.Click += OnButtonClick;
        }

        private void OnButtonClick(object sender, RoutedEventArgs args)
        {
            ISilverRuntimeFormSurface runtimeForm = Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
            // With no running form surface provided, the click does nothing.
            if (runtimeForm == null)
                return;
            // The question is asked only when NeedsConfirm is on and the message has non-blank
            // text; otherwise the path is selected at once.
            if (!NeedsConfirm || string.IsNullOrWhiteSpace(ConfirmationMessage))
                runtimeForm.SelectPath(this.OutcomePathName, true);
            else
                MessageDialog.Show("Submit Form", ConfirmationMessage, MessageDialogButton.YesNo, MessageDialogIcon.Question, (s, e) =>
                {
                    // Only Yes selects the path; any other answer selects none.
                    if (e.MessageDialogResult == MessageDialogButton.Yes)
                        runtimeForm.SelectPath(this.OutcomePathName, true);
                });
        }

        /// <summary>
        /// The button's text; blank shows the outcome name.
        /// </summary>
        [WritableValue]
        [PropertyClassification(8, "Text", new string[] { "Common Properties" })]
        public string Text
        {
            // Example: with text blank, outcome name blank and component name Button1, the button
            // shows Button1.
            get { return string.IsNullOrWhiteSpace(this.text) ? this.OutcomePathName : this.text; }
            set { ChangeProperty(ref this.text, value, "Text"); }
        }

        /// <summary>
        /// The outcome path the button takes; blank takes the component name.
        /// </summary>
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(10, "Outcome Name", new string[] { "Common Properties" })]
        public override string OutcomePathName
        {
            get { return string.IsNullOrWhiteSpace(this.outcomePathName) ? this.ComponentName : this.outcomePathName; }
            // Also notifies PossibleOutcomeNames and Text, because both are derived from this
            // value.
            set { ChangeProperty(ref this.outcomePathName, value, "OutcomePathName", "PossibleOutcomeNames", "Text"); }
        }

        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new string[] { "Behavior" })]
        public bool NeedsConfirm
        {
            get { return this.needsConfirm; }
            set { ChangeProperty(ref this.needsConfirm, value, "NeedsConfirm"); }
        }

        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", new string[] { "Action Confirmation" })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public string ConfirmationMessage
        {
            get { return this.confirmMessage; }
            set { ChangeProperty(ref this.confirmMessage, value, "ConfirmationMessage"); }
        }

        public string[] PossibleOutcomeNames
        {
            // This is normally one name, since the getter falls back to the component name; it is
            // empty only when that is null or empty too.
            get { return string.IsNullOrEmpty(this.OutcomePathName) ? new string[0] : new[] { this.OutcomePathName }; }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Sets the first caption; later changes arrive through OnPropertyChanged.
            TypedContent.Content = this.Text;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // ComponentName is watched as well because it is the last fallback of Text.
            if (e.PropertyName == "Text" || e.PropertyName == "OutcomePathName" || e.PropertyName == "ComponentName")
                TypedContent.Content = this.Text;
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new System.Collections.Generic.List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            // Blank only when both the outcome name and the component name are blank.
            if (string.IsNullOrWhiteSpace(this.OutcomePathName))
                issues.Add(new ValidationIssue(this, "Outcome name is required", null, BreakLevel.Fatal, "OutcomePathName"));
            return issues.ToArray();
        }

        public string GetDefaultName()
        {
            // Returned as the default name for this component type.
            return "Button";
        }
    }
}
