/*
 * Runs a full-text search over the "rule" index using the typed text and a relevance value, then
 * turns each hit into an ElementRegistration through ConfigSerivce.GetByID and lists them by Name
 * in lstSearchResults. The search and the lookups run in the delegate given to
 * SilverDispatcher.StartThread, and only the final binding is passed to SilverDispatcher.Send.
 */
using NorbeTix.UI.Controls.Rule;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Controls.Rule
{
    public partial class RuleSearchControl : UserControl
    {
        public RuleSearchControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Inputs are read on the UI thread before the worker starts. Relevance text that
        /// float.TryParse rejects ends the click here, and no search runs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each click builds a new list, so earlier results are replaced, not appended to.
            var resultList = new List<ElementRegistration>();
            string srchtxt = txtRuleText.Text ?? string.Empty;
            float relvnce;
            if (!float.TryParse(txtRelevance.Text, out relvnce)) return;

            SilverDispatcher.StartThread(delegate()
            {
                var result = SilverServices.FullTextSearchService.SearchQueryRelevanceOnScoreByIndexName(SilverServices.Context, "rule", srchtxt, relvnce);

                // There is one GetByID call per hit, kept in the order the search returned them,
                // and the list is complete before it is bound.
                foreach (var r in result)
                {
                    resultList.Add(SilverServices.ConfigSerivce.GetByID(SilverServices.Context, r));
                }

                SilverDispatcher.Send(delegate()
                {
                    // The result list is bound through SilverDispatcher.Send because
                    // lstSearchResults is a UI element.
                    lstSearchResults.ItemsSource = resultList;
                    lstSearchResults.DisplayMemberPath = "Name";
                });
            });
        }
    }
}
