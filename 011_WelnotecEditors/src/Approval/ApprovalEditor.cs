using System;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Approvals;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;

namespace Welnotec.Editors.Approval
{
    /// <summary>
    /// Shows an approval chain and, through its Edit link, lets the user change the chain in a
    /// property grid dialog. Confirming the dialog replaces ApprovalChain and raises
    /// ApprovalChainChanged; HideEditLink leaves the chain read-only.
    /// </summary>
    public class ApprovalEditor : UserControl
    {
        private readonly TextBlock summary;
        private readonly Button editLink;
        private ApprovalChain approvalChain;

        public event EventHandler ApprovalChainChanged;

        public ApprovalEditor()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            summary = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
            grid.Children.Add(summary);

            editLink = new Button() { Content = "Edit", Margin = new Thickness(4, 0, 0, 0) };
            editLink.Click += OnEditClick;
            Grid.SetColumn(editLink, 1);
            grid.Children.Add(editLink);

            Content = grid;
            ShowSummary();
        }

        public ApprovalChain ApprovalChain
        {
            get { return approvalChain; }
            set
            {
                approvalChain = value;
                ShowSummary();
            }
        }

        public bool HideEditLink
        {
            get { return editLink.Visibility != Visibility.Visible; }
            set { editLink.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }

        private void ShowSummary()
        {
            summary.Text = approvalChain == null ? "[no approval chain]" : approvalChain.ToString();
        }

        /// <summary>
        /// The chain is edited in place in the dialog's property grid (a new chain when there is
        /// none); OK announces the change.
        /// </summary>
        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            ApprovalChain edited = approvalChain ?? new ApprovalChain();
            ReflectionContextProvider provider = new ReflectionContextProvider(edited);
            ContextEditor contextEditor = new ContextEditor();
            contextEditor.SetContextBuilder(new KnownContextBuilder(provider));

            OKCancelDialog dialog = new OKCancelDialog() { CanResize = true };
            dialog.SetupDialog("Approval Chain", null, contextEditor);
            dialog.Closed += (s, args) =>
            {
                if (dialog.DialogResult != true)
                    return;
                ApprovalChain = edited;
                if (ApprovalChainChanged != null)
                    ApprovalChainChanged(this, EventArgs.Empty);
            };
            dialog.Show();
        }
    }
}
