/*
 * Hosts a search box and a result list for a MakeSelectionSearchAction. SetupDialog must run
 * first: it stores the user context and action, and it fills the list with the action's initial
 * choices. Each search click sends the typed text to the server on a background thread and
 * replaces the list with the returned items on the UI thread. GetSelection reads the Id of the
 * highlighted item.
 */
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Utilities;
using Welnotec.Core.Helpers;
using static NorbeTix.UI.SilverServices;
using System;
using System.Windows.Controls;

namespace Welnotec.Host.Actions.UI.UserSelection
{
    public partial class SearchAndSelectControl : UserControl
    {
        /// <summary>
        /// Set only by SetupDialog; a search before that call has no context or action to use.
        /// </summary>
        private AbstractUserContext context;
        private MakeSelectionSearchAction action;
        private string entityID;

        public SearchAndSelectControl()
        {
            InitializeComponent();
        }

        public void SetupDialog(AbstractUserContext user, MakeSelectionSearchAction action)
        {
            context = user;
            this.action = action;
            // Nothing in this control changes entityID, so every search sends an empty entity ID.
            entityID = String.Empty;

            lbResults.ItemsSource = action.Choices;

            ActionSelectionItemHelper.SetSelectedItem(lbResults, action.CurrentSelection);
        }

        public string GetSelection()
        {
            // Throws when nothing is selected, for example after a search replaces the list.
            return (this.lbResults.SelectedItem as ActionSelectionItem).Id;
        }

        private void bnSearch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The text is read on the UI thread at click time and handed to the background lambda
            // as its argument.
            SilverInvoker.SafeExecuteAsync((searchText) => {
                ActionSelectionItem[] items = CommonActionService.SearchMakeSelectionSearchActionItems(context,
                    action.ActionUniqueName, entityID, searchText);
                SilverInvoker.SafeExecuteUI(() =>
                {
                    // Replacing ItemsSource drops the previous selection along with the old items.
                    lbResults.ItemsSource = items;
                }); 
            }, tbSearch.Text);
        }
    }


}
