/*
 * Makes a button that closes the runtime form it sits on, asking yes or no first when NeedsConfirm
 * is on and a message is set. The click handler is attached on Loaded and only at runtime, so the
 * button does nothing in the designer. Text is stored as the component name, and OnPropertyChanged
 * copies that name into the button's content. Closing asks the form's extenders for the runtime
 * form surface. If none is found, the click has no effect.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Components
{
    /// <summary>
    /// Button that closes the (modal) form without taking an outcome, optionally after a yes/no
    /// confirmation. Its text is its component name.
    /// </summary>
    [SilverComponent("Close Button")]
    public class SilverCloseFormButton : ContentBase<Button>
    {
        private bool needsConfirm;
        private string confirmMessage = string.Empty;

        public SilverCloseFormButton()
            : base(new Size(100, 25))
        {
            // This goes through ComponentName, whose change notice sets the button's shown text.
            this.Text = "Close";
            this.Loaded += OnSilverButtonLoaded;
        }

        private void OnSilverButtonLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example when the button is put back into the
            // visual tree. Removing the handler first keeps one subscription, so one click cannot
            // close twice or open two dialogs.
            TypedContent.Click -= OnButtonClick;
            if (this.EnvironmentState == SilverEnvironmentState.Runtime)
                TypedContent.Click += OnButtonClick;
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace message skips the dialog even when NeedsConfirm is on, so the
            // form closes at once.
            if (!NeedsConfirm || string.IsNullOrWhiteSpace(ConfirmationMessage))
                CloseForm();
            else
                MessageDialog.Show("Close Form", ConfirmationMessage, MessageDialogButton.YesNo, MessageDialogIcon.Question, (s, a) =>
                {
                    // Only Yes closes the form. No leaves it open.
                    if (a.MessageDialogResult == MessageDialogButton.Yes)
                        CloseForm();
                });
        }

        private void CloseForm()
        {
            ISilverRuntimeFormSurface runtimeForm = Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
            // Without a runtime form surface, as when the button is not hosted in a running form,
            // nothing is closed.
            if (runtimeForm != null)
                runtimeForm.Close(true);
        }

        [WritableValue]
        [PropertyClassification(5, "Text", new string[] { "Data" })]
        public string Text
        {
            get { return this.ComponentName; }
            set { this.ComponentName = value; }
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

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // The content follows the name however it changes, whether through Text or by a direct
            // edit of ComponentName.
            if (e.PropertyName == "ComponentName")
                TypedContent.Content = this.ComponentName;
        }
    }
}
