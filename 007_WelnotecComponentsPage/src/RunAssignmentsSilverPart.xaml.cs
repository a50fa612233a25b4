/*
 * Hosts a page part whose designer-set values (report id, no-assignment message, fetch-on-start
 * flag, start button name) are kept in fields and announced through OnPropertyChanged. Its link
 * click opens a page in a new browser window. InitializePart has to run first, because it captures
 * the folder id and optional page name that link_OnClick puts into the query string. The target
 * address is derived from the Silverlight host's source URI.
 */
namespace Welnotec.Components.Page
{
    using System;
    using System.ComponentModel;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Shapes;
    using NorbeTix.UI;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Forms;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using DecisionsFramework.Design.Flow.Service.Execution;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.Design.Properties.Attributes;
    using System.Windows;
    using Welnotec.Components.Page.ReportViewer;

    public partial class RunAssignmentsSilverPart : SilverPart, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the designer properties; they stay null or false until set through
        /// the setters or by InitializePart.
        /// </summary>
        string reportID = null, noAssignmentFoundMessage = null;
        bool fetchOnStart = false;
        string startButtonName = null;
        string folderId = null;
        /// <summary>
        /// Set by InitializePart only when the context data has a PageName key; otherwise it stays
        /// null, which string.Format in link_OnClick renders as an empty pagename value.
        /// </summary>
        string pageName = null;
        [WritableValue]
        [RequiredProperty("Report id cannot be empty")]
        [ReportPickerEditor()]
        [PropertyClassification(0, "Report Id", new string[] {"Data"})]
        public string ReportId
        {
            get { return this.reportID; }
            set
            {
                // Each setter stores the value and then raises OnPropertyChanged with a name that
                // has to match the property name for bound editors to refresh.
                this.reportID = value;
                this.OnPropertyChanged("ReportId");
            }
        }

        [PropertyClassification(1, "No Assignment Found Message", new string[] { "Data" })]
        [WritableValue]
        public string NoAssignmentFoundMessage
        {
            get { return this.noAssignmentFoundMessage; }
            set
            {
                this.noAssignmentFoundMessage = value;
                this.OnPropertyChanged("NoAssignmentFoundMessage");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Fetch On Start", new string[] { "Data" })]
        public bool FetchOnStart
        {
            get { return this.fetchOnStart; }
            set
            {
                this.fetchOnStart = value;
                this.OnPropertyChanged("FetchOnStart");
            }
        }

        [PropertyClassification(3, "Start Button Name", new string[] { "Data" })]
        [PropertyHiddenByValue("FetchOnStart", true, true)]
        [WritableValue]
        public string StartButtonName
        {
            get { return this.startButtonName; }
            set
            {
                this.startButtonName = value;
                this.OnPropertyChanged("StartButtonName");
            }
        }

        public RunAssignmentsSilverPart()
        {
            InitializeComponent();
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            base.InitializePart(context);
            this.folderId = context.FolderId;
            // PageName is optional in the context data, and the key check avoids a
            // KeyNotFoundException from the indexer.
            if (context.Data.ContainsKey("PageName"))
                this.pageName = (string)context.Data["PageName"];
        }

        private void link_OnClick(object sender, RoutedEventArgs e)
        {
            UriBuilder uri = new UriBuilder(Application.Current.Host.Source);

            string builtString = string.Empty;
            // When the host path contains /slui/, builtString keeps the absolute URI up to that
            // segment, so a source ending in /app/slui/x.xap yields a URL ending in
            // /app/h/?folderid=F&pagename=P. Without the segment, builtString stays empty and the
            // URL is relative.
            if (uri.Path.IndexOf("/slui/", StringComparison.OrdinalIgnoreCase) > -1)
            {
                builtString = Application.Current.Host.Source.AbsoluteUri.Substring(0,
                                Application.Current.Host.Source.AbsoluteUri.IndexOf("slui/", StringComparison.OrdinalIgnoreCase));
            }

            // Studio portal sessions go to the studioh route, and all others go to the h route.
            string hPrefix = SilverServices.Context.StudioPortal ? "studioh" : "h";

            string finalUrl = string.Format("{0}{1}/?folderid={2}&pagename={3}", builtString, hPrefix, this.folderId, this.pageName);
            // Built as an absolute Uri when builtString holds an absolute address, otherwise as a relative one.
            Uri toNavigateTo = new Uri(finalUrl, UriKind.RelativeOrAbsolute);

            // "_blank" opens the target in a new browser window instead of replacing the running
            // Silverlight page.
            HtmlPage.Window.Navigate(toNavigateTo, "_blank");
        }
    }
}
