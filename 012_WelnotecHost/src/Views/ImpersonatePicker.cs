using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnotec.Host.Views
{
    /// <summary>
    /// The "As..." link of the top bar: shows who is impersonated and opens the impersonation
    /// dialog (login as, or stop impersonation) when clicked.
    /// </summary>
    public class ImpersonatePicker : ContentControl
    {
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };

        public ImpersonatePicker()
        {
            this.Content = text;
            this.MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        public string PickerText
        {
            get { return text.Text; }
            set { text.Text = value ?? string.Empty; }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            new ImpersonateDialog().Show();
        }
    }
}
