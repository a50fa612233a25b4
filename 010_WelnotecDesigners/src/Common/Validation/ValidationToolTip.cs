/*
 * Renders issues as wrapped TextBlocks in a StackPanel inside a pale yellow box with a grey
 * border. Setting Issues rebuilds every line from scratch.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DecisionsFramework;

namespace Welnotec.Designers.Common.Validation
{
    /// <summary>
    /// Lists validation issues, one line each with its level and reason (and detail when given).
    /// </summary>
    public class ValidationToolTip : ContentControl
    {
        private readonly StackPanel lines = new StackPanel { Margin = new Thickness(4) };
        private ValidationIssue[] issues = new ValidationIssue[0];

        public ValidationToolTip()
        {
            Content = new Border
            {
                Background = new SolidColorBrush(Colors.LightYellow),
                BorderBrush = new SolidColorBrush(Colors.Gray),
                BorderThickness = new Thickness(1),
                Child = lines
            };
        }

        public ValidationIssue[] Issues
        {
            get { return issues; }
            set
            {
                // Null becomes an empty array, so the getter never returns null.
                issues = value ?? new ValidationIssue[0];
                lines.Children.Clear();
                // Null entries stay in the stored array but get no line.
                foreach (ValidationIssue issue in issues.Where(i => i != null))
                {
                    // For example, a level shown as Error, the reason "Name is required" and the
                    // detail "empty" give "Error: Name is required (empty)". Without a detail the
                    // brackets are left out.
                    string text = string.Format("{0}: {1}", issue.Level, issue.Reason);
                    if (!string.IsNullOrEmpty(issue.Detail))
                        text += " (" + issue.Detail + ")";
                    // MaxWidth 400 makes long reasons wrap instead of widening the box.
                    lines.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
                }
            }
        }
    }
}
