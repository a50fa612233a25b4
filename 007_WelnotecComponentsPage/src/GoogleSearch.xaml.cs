/*
 * Search box that sends the text typed in tbSearch to Google web search in a new browser window.
 * InitializePart only prepares the layout in runtime and preview, where InitializePartLayout sets
 * lbl_Search visibility from SearchInternet. Later changes to that property rerun the same layout
 * step through the dependency-property callback. The search button escapes the text into a query
 * URL and dispatches the navigation.
 */
using System;
using System.Windows;
using NorbeTix.UI;
using Welnotec.Controls.Helpers;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components.Page
{
    public partial class GoogleSearch
    {
        /// <summary>
        /// Registered with OnSearchInternet as its change callback, so any SetValue refreshes
        /// lbl_Search; the default is false.
        /// </summary>
        public static readonly DependencyProperty searchInternetProperty = DependencyProperty.Register("SearchInternet", typeof(bool), typeof(GoogleSearch), new PropertyMetadata(default(bool), OnSearchInternet));
        /// <summary>
        /// Written by bnSearch_Click just before dispatching; the navigation lambda reads the field
        /// when it executes.
        /// </summary>
        string searchURL;

        //Property value that can be changed in the workflow properties
        [DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(0, "Search Internet", new string[] { "Label" })]
        public bool SearchInternet
        {
            get { return (bool)this.GetValue(searchInternetProperty); }
            set
            {
                this.SetValue(searchInternetProperty, value);
                // Notifies the property editor; the dependency-property callback separately
                // handles the visual update.
                this.OnPropertyChanged("SearchInternet");
            }
        }

        private static void OnSearchInternet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as GoogleSearch;
            control.InitializePartLayout();
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);

            // The live layout is set up only in runtime and preview states; any other state
            // disables hit testing on the whole part.
            switch (this.EnvironmentState)
            {
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Runtime:
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Preview:
                    InitializePartLayout();
                    break;
                case NorbeTix.UI.Core.FormDesignerModel.SilverEnvironmentState.Design:
                default:
                    this.LayoutRoot.IsHitTestVisible = false;
                    break;
            }

        }

        public GoogleSearch()
        {
            InitializeComponent();
            this.ComponentName = "Google Search";
            this.Title = this.ComponentName;

        }

        #region Event Handlers

        /// <summary>
        /// Maps the flag straight onto lbl_Search visibility: true shows it, false hides it.
        /// </summary>
        private void InitializePartLayout()
        {
            if (this.SearchInternet)
            {
                VisibilityHelper.SetVisible(this.lbl_Search, true);
            }
            else
            {
                VisibilityHelper.SetVisible(this.lbl_Search, false);
            }
        }

        #endregion

        private void bnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Escaping keeps reserved characters inside the query value, e.g. "c# tips" becomes
            // "q=c%23%20tips"; a null Text searches for an empty string.
            searchURL = "http://google.com/search?q=" + Uri.EscapeDataString(tbSearch.Text ?? string.Empty);
            // The "_blank" target opens results in a new window so the page stays loaded.
            DecisionsFramework.SL.SilverDispatcher.Send(() =>
                System.Windows.Browser.HtmlPage.Window.Navigate(new Uri(searchURL, UriKind.Absolute), "_blank"));
            
        }


    }
}
