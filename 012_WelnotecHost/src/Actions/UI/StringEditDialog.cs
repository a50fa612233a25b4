using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DecisionsFramework.ServiceLayer.Actions.Common;
using NorbeTix.UI.Dialogs;
using Welnotec.Controls.Actions.Interfaces;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// Asks for one text: a single line (Enter confirms) or, for GetTextType.Multiline, a box that
    /// takes line breaks. OK is refused while AcceptFunction rejects the answer.
    /// </summary>
    public class StringEditDialog : OKCancelDialog, IGetStringActionDialog
    {
        private TextBox editor;

        /// <summary>
        /// Set before SetupDialog: adds a button that copies the text to the clipboard.
        /// </summary>
        public bool ShowCopyText { get; set; }

        /// <summary>
        /// Asked with the answer when OK is pressed; false keeps the dialog open.
        /// </summary>
        public Func<string, bool> AcceptFunction { get; set; }

        public void SetupDialog(string title, string label, string currentAnswer, GetTextType textType)
        {
            bool multiline = textType == GetTextType.Multiline;
            editor = new TextBox
            {
                Text = currentAnswer ?? string.Empty,
                AcceptsReturn = multiline,
                TextWrapping = multiline ? TextWrapping.Wrap : TextWrapping.NoWrap,
                VerticalScrollBarVisibility = multiline ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled,
                MinHeight = multiline ? 100 : ActionSizeHelper.DEFAULT_EDITOR_HEIGHT
            };
            if (!multiline)
                editor.KeyUp += OnEditorKeyUp;

            object content = editor;
            if (ShowCopyText)
            {
                Button copy = new Button { Content = "Copy", Margin = new Thickness(5, 0, 0, 0), VerticalAlignment = VerticalAlignment.Top };
                copy.Click += (s, e) => Clipboard.SetText(editor.Text);
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(copy, 1);
                grid.Children.Add(editor);
                grid.Children.Add(copy);
                content = grid;
            }
            base.SetupDialog(title, label, content);
        }

        private void OnEditorKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                DialogConfirmed();
        }

        public override bool IsAccepted()
        {
            return AcceptFunction == null || AcceptFunction(GetAnswer());
        }

        public string GetAnswer()
        {
            return editor.Text;
        }
    }
}
