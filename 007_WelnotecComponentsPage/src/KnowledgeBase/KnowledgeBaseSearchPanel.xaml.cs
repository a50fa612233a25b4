/*
 * Collects search criteria from a search box, a poster field, two date pickers and the type check
 * boxes. Each time the box raises Search, it passes them on as one SearchEventArgs through the
 * SearchArgsChanged event. Nothing is filtered here: the panel only packages what the user
 * entered.
 */
using System;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using System.Collections.Generic;

namespace Welnotec.Components.Page.KnowledgeBase
{
    public partial class KnowledgeBaseSearchPanel : UserControl
    {
        public KnowledgeBaseSearchPanel()
        {
            InitializeComponent();
            this.txtTextToSearch.Search += new EventHandler<SilverSearchBox.SearchEventArgs>(txtTextToSearch_Search);
        }

        private void txtTextToSearch_Search(object sender, SilverSearchBox.SearchEventArgs e)
        {
            List<string> knowledgeBaseTypes = new List<string>();

            if(this.chkArticle.IsChecked.Value) knowledgeBaseTypes.Add("Article");
            if(this.chkDocument.IsChecked.Value) knowledgeBaseTypes.Add("Document");
            if(this.chkAlert.IsChecked.Value) knowledgeBaseTypes.Add("Alert");
            if(this.chkFaq.IsChecked.Value) knowledgeBaseTypes.Add("FAQ");
            // One box covers both kinds of link, so ticking it adds two type names.
            if(this.chkLinks.IsChecked.Value)
            {
                knowledgeBaseTypes.Add("InternalLink");
                knowledgeBaseTypes.Add("ExternalLink");
            }
            // If no box is ticked, an empty array is sent.
            this.InvokeSearchSelectionChanged(new SearchEventArgs(e.SearchText, this.postedBy.Text, this.PostedAfter.SelectedDate, this.postedBefore.SelectedDate, knowledgeBaseTypes.ToArray()));
            // Focus returns to the panel itself after the event handlers have run.
            this.Focus();
        }

        public delegate void SearchSelectionChanged(object sender, SearchEventArgs args);
        public event SearchSelectionChanged SearchArgsChanged;
        private void InvokeSearchSelectionChanged(SearchEventArgs args)
        {
            SearchSelectionChanged handler = this.SearchArgsChanged;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Carries one search request. The dates are nullable because either picker may have no
        /// date, and private setters fix every value at construction.
        /// </summary>
        public class SearchEventArgs : EventArgs
        {
            public SearchEventArgs(string searchText, string postedBy, DateTime? postedAfter, DateTime? postedBefore, string[] types)
            {
                this.SearchText = searchText;
                this.PostedBy = postedBy;
                this.PostedAfter = postedAfter;
                this.PostedBefore = postedBefore;
                this.KnowledgeBaseType = types;
            }

            public string SearchText { get; private set; }
            public string PostedBy { get; private set; }
            public DateTime? PostedAfter { get; private set; }
            public DateTime? PostedBefore { get; private set; }
            /// <summary>
            /// Holds the chosen type names in the order Article, Document, Alert, FAQ, then the two
            /// link types.
            /// </summary>
            public string[] KnowledgeBaseType { get; private set; }
        }
    }
}
