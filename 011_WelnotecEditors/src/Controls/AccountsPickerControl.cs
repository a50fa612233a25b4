using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.SL;
using NorbeTix.UI;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// Picks accounts: lists the chosen ones, adds an account by its id and removes the selected
    /// one. Each add or remove raises OnItemAdded / OnItemRemoved with the account as sender (a
    /// group editor writes it to the group at once). ShowSearch shows a box that filters the list;
    /// with a GroupID the group service is asked again for the group's accounts matching it, since
    /// the list then holds only the first of them.
    /// </summary>
    public class AccountsPickerControl : UserControl
    {
        private readonly List<Account> accounts = new List<Account>();
        private readonly ListBox list = new ListBox { MinHeight = 60 };
        private readonly TextBox filterBox = new TextBox { Margin = new Thickness(0, 0, 0, 4) };
        private readonly TextBox newAccountBox = new TextBox();
        private bool showSearch = true;

        public event EventHandler<EventArgs> OnItemAdded;
        public event EventHandler<EventArgs> OnItemRemoved;

        public AccountsPickerControl()
        {
            Button add = new Button { Content = "Add", MinWidth = 60, Margin = new Thickness(4, 0, 0, 0) };
            Button remove = new Button { Content = "Remove", MinWidth = 60, Margin = new Thickness(0, 4, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            add.Click += (s, e) => this.AddAccount(this.newAccountBox.Text);
            remove.Click += (s, e) => this.RemoveAccount(this.list.SelectedItem as Account);
            this.filterBox.TextChanged += (s, e) => this.OnFilterChanged();
            this.list.DisplayMemberPath = "AccountID";

            DockPanel addRow = new DockPanel { Margin = new Thickness(0, 4, 0, 0) };
            DockPanel.SetDock(add, Dock.Right);
            addRow.Children.Add(add);
            addRow.Children.Add(this.newAccountBox);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(this.filterBox, Dock.Top);
            DockPanel.SetDock(remove, Dock.Bottom);
            DockPanel.SetDock(addRow, Dock.Bottom);
            panel.Children.Add(this.filterBox);
            panel.Children.Add(remove);
            panel.Children.Add(addRow);
            panel.Children.Add(this.list);
            this.Content = panel;
        }

        /// <summary>The group the picked accounts are edited in (null when none).</summary>
        public string GroupID { get; set; }

        public Account[] Accounts
        {
            get { return this.accounts.ToArray(); }
            set
            {
                this.accounts.Clear();
                if (value != null) this.accounts.AddRange(value.Where(a => a != null));
                this.RefreshList();
            }
        }

        public bool ShowSearch
        {
            get { return this.showSearch; }
            set
            {
                this.showSearch = value;
                this.filterBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                if (!value) this.filterBox.Text = string.Empty;
            }
        }

        private void AddAccount(string accountId)
        {
            if (string.IsNullOrWhiteSpace(accountId)) return;
            accountId = accountId.Trim();
            if (this.accounts.Any(a => string.Equals(a.AccountID, accountId, StringComparison.OrdinalIgnoreCase))) return;
            Account account = new Account { AccountID = accountId };
            this.accounts.Add(account);
            this.newAccountBox.Text = string.Empty;
            this.RefreshList();
            if (this.OnItemAdded != null) this.OnItemAdded(account, EventArgs.Empty);
        }

        private void RemoveAccount(Account account)
        {
            if (account == null || !this.accounts.Remove(account)) return;
            this.RefreshList();
            if (this.OnItemRemoved != null) this.OnItemRemoved(account, EventArgs.Empty);
        }

        private void OnFilterChanged()
        {
            if (string.IsNullOrEmpty(this.GroupID))
            {
                this.RefreshList();
                return;
            }
            string groupId = this.GroupID;
            string filter = this.filterBox.Text.Trim();
            SilverDispatcher.StartThread(() =>
            {
                Account[] found = SilverServices.GroupService.GetLimitedAccountsForGroup(SilverServices.Context, groupId, filter, 100);
                SilverDispatcher.Send(() =>
                {
                    // A slower answer to an older filter doesn't replace a newer one.
                    if (filter == this.filterBox.Text.Trim())
                        this.Accounts = found;
                });
            });
        }

        /// <summary>A group's accounts come filtered by the group service, so only others are filtered here.</summary>
        private void RefreshList()
        {
            string filter = this.filterBox.Text;
            this.list.ItemsSource = string.IsNullOrWhiteSpace(filter) || !string.IsNullOrEmpty(this.GroupID)
                ? this.accounts.ToArray()
                : this.accounts.Where(a => (a.AccountID ?? string.Empty).IndexOf(filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }
    }
}
