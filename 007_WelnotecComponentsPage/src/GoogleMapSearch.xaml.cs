/*
 * Search box that opens Google Maps for the text typed in tbSearch in a new browser window.
 * InitializePart checks the environment state to decide whether the part is live. When it is live,
 * and again whenever SearchInternet changes, InitializePartLayout shows or hides lbl_Search to
 * match that flag. Clicking the search button builds the query URL and hands the navigation to
 * SilverDispatcher.Send.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using Welnotec.Controls.Helpers;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Utilities.ObjectComparison;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Components.Page
{
	public partial class GoogleMapSearch 
	{
        /// <summary>
        /// Registered as a dependency property so that any SetValue, including binding updates,
        /// reaches OnSearchInternet; the default false leaves lbl_Search hidden once the layout is
        /// applied.
        /// </summary>
        public static readonly DependencyProperty searchInternetProperty = DependencyProperty.Register("SearchInternet", typeof(bool), typeof(GoogleMapSearch), new PropertyMetadata(default(bool), OnSearchInternet));
        /// <summary>
        /// Holds the last URL built by bnSearch_Click; the dispatched lambda reads this field when
        /// it runs, not a captured copy.
        /// </summary>
        string searchURL;

        //Property value that can be changed in the workflow properties
        [WritableValue]
        [PropertyClassification(0, "Search Internet", new string[] { "Label" })]
        public bool SearchInternet
        {
            get { return (bool)this.GetValue(searchInternetProperty); }
            set
            {
                this.SetValue(searchInternetProperty, value);
                // Raised after SetValue so the workflow property editor is notified as well as the
                // dependency-property callback.
                this.OnPropertyChanged("SearchInternet");
            }
        }

        private static void OnSearchInternet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as GoogleMapSearch;
            control.InitializePartLayout();
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);

            // Runtime and Preview apply the live layout; Design and every other state turn off hit
            // testing on the whole part instead.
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

        public GoogleMapSearch()
        {
            InitializeComponent();
            this.ComponentName = "Google Map Search";
            this.Title = this.ComponentName;          
        }

        #region Event Handlers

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
            // The text is percent-escaped, so typing "a b&c" gives "q=a%20b%26c"; a null Text
            // yields an empty query string.
            searchURL = "http://maps.google.com/maps?q=" + Uri.EscapeDataString(tbSearch.Text ?? string.Empty);
            // "_blank" asks the browser to open the map in a new window, leaving the hosting page
            // in place.
            DecisionsFramework.SL.SilverDispatcher.Send(() =>
                System.Windows.Browser.HtmlPage.Window.Navigate(new Uri(searchURL, UriKind.Absolute), "_blank"));
        }



    }
}
