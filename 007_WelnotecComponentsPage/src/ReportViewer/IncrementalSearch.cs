/*
 * Builds a text box with a search button in code and runs a search on a button click or when the
 * Enter key is released. Each search first raises Searched, then executes the bound Command with
 * the current text when the command allows it. UpdateSearchText sets the box's text without
 * searching.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welnotec.Components.Page.ReportViewer
{
    /// <summary>
    /// Search box of the report and matrix viewers: Enter or the search button runs the search,
    /// which raises Searched and executes Command. UpdateSearchText shows a text without searching.
    /// </summary>
    public class IncrementalSearch : ContentControl
    {
        /// <summary>
        /// Registered as a dependency property so that Command can be set through binding.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(IncrementalSearch), new PropertyMetadata(null));

        private readonly TextBox textBox = new TextBox { MinWidth = 120 };

        public event EventHandler Searched;

        public IncrementalSearch()
        {
            Button searchButton = new Button { Content = "Search", Margin = new Thickness(2, 0, 0, 0) };
            searchButton.Click += (sender, e) => Search();
            textBox.KeyUp += (sender, e) =>
            {
                // KeyUp fires on release, so holding Enter down searches once rather than
                // repeating.
                if (e.Key == Key.Enter)
                    Search();
            };

            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(textBox);
            panel.Children.Add(searchButton);
            Content = panel;
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public string Text
        {
            get { return textBox.Text; }
        }

        public void UpdateSearchText(string text)
        {
            // A null text clears the box, and no search is run.
            textBox.Text = text ?? string.Empty;
        }

        private void Search()
        {
            if (Searched != null)
                Searched(this, EventArgs.Empty);
            // CanExecute receives the same text as Execute, so a command can refuse a search, such
            // as an empty one. Searched has already been raised either way.
            if (Command != null && Command.CanExecute(Text))
                Command.Execute(Text);
        }
    }
}
