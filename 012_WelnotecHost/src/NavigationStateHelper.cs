/*
 * Keeps the browser URL fragment and the app's navigation state in step, in both directions.
 * Outgoing changes go through UpdateNavigationState or the designer methods, which rebuild a
 * fragment from currentBookmark, Chrome and DesignerInfo and write it to the Silverlight host.
 * Incoming changes arrive through NavigationStateChanged, are parsed back into a bookmark and open
 * the matching folder. Parsing has side effects: it also sets Chrome, DesignerInfo and
 * FlowRuntimeInfo. InitializeNavigationState must run first; if it fails to subscribe, every host
 * write and the handler become no-ops.
 */
namespace Welnotec.Host
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Browser;
    using System.Windows.Interop;
    using NorbeTix.UI.Contexts;
    using Welnotec.Host.LocalServices;
    using Welnotec.Core;
    #endregion

    /// <summary>
    /// Manipulates the navigation state (i.e. back/forth, bookmark).
    /// </summary>
    internal class NavigationStateHelper
    {
        #region Internal Constants
        /// <summary>
        /// Query keys are matched case-insensitively when parsed and written with this exact
        /// casing.
        /// </summary>
        private const string FolderIdParamName = "FolderId";
        private const string FlowIdParamName = "FlowId";
        private const string RuleIdParamName = "RuleId";
        private const string FormIdParamName = "FormId";
        private const string PageIdParamName = "PageId";
        private const string ReportIdParamName = "ReportId";
        private const string PageNameParamName = "PageName";
        private const string ChromeParamName = "Chrome";

        /// <summary>
        /// The two tracking keys are only read from an incoming fragment; BuildFragmentFromBookmark
        /// never writes them.
        /// </summary>
        private const string FlowTrackingId = "FlowTrackingId";
        private const string StepTrackingId = "StepTrackingId";

        /// <summary>
        /// Only Edit is tested when parsing; any other Action value, or none, leaves the designer
        /// in Run.
        /// </summary>
        private const string ActionParamName = "Action";
        private const string RunValueName = "Run";
        private const string EditValueName = "Edit";
        #endregion
        
        #region Private Fields

        /// <summary>
        /// Cleared when subscribing to the host event throws; while false,
        /// UpdateHostNavigationState and OnHostNavigationStateChanged do nothing.
        /// </summary>
        private bool isEnabled;

        private string chrome;
        
        /// <summary>
        /// Never null: the constructor creates an empty bookmark, and UpdateNavigationState swaps a
        /// null argument for an empty one.
        /// </summary>
        private NavigationBookmark currentBookmark;

        /// <summary>
        /// Written directly by the designer methods, bypassing the property so DesignerInfoChanged
        /// is not raised there.
        /// </summary>
        private DesignerInfo designerInfo;

        private FlowRuntimeInfo flowRuntimeInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        internal NavigationStateHelper()
        {
            this.isEnabled = true;

            this.currentBookmark = new NavigationBookmark();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised only by the Chrome setter, and only when the value really changes.
        /// </summary>
        internal event EventHandler ChromeChanged;

        /// <summary>
        /// DesignerInfo chaged event handler
        /// </summary>
        internal event EventHandler DesignerInfoChanged;

        #endregion
        
        #region Public Properties

        internal string Chrome
        {
            get { return this.chrome; }
            set
            {
                // String inequality compares values, so assigning the same text again raises
                // nothing.
                if (this.chrome != value)
                {
                    this.chrome = value;

                    if (this.ChromeChanged != null)
                        this.ChromeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Determines the designer which should be shown for the current navigated page
        /// </summary>
        internal DesignerInfo DesignerInfo
        {
            get { return this.designerInfo; }
            set
            {
                // Assigning the value it already holds raises no event.
                if (this.designerInfo != value)
                {
                    this.designerInfo = value;

                    if (this.DesignerInfoChanged != null)
                        this.DesignerInfoChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Information about current flow to attach to.
        /// </summary>
        internal FlowRuntimeInfo FlowRuntimeInfo
        {
            get { return this.flowRuntimeInfo; }
            // Overwritten on every parse, with null when the fragment has no FlowTrackingId.
            set { this.flowRuntimeInfo = value; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Initializes navigation state
        /// </summary>
        internal void InitializeNavigationState()
        {
            WeakReference helperWeakReference = new WeakReference(this);

            try
            {
                // From here on, every host navigation-state change is routed to
                // OnHostNavigationStateChanged.
                Application.Current.Host.NavigationStateChanged += this.OnHostNavigationStateChanged;
            }
            catch (InvalidOperationException)
            {
                this.isEnabled = false;
            }
        }

        /// <summary>
        /// Updates navigation state
        /// </summary>
        /// <param name="bookmark">Information about the <see cref="NavigationBookmark"/>.</param>
        internal void UpdateNavigationState(NavigationBookmark bookmark)
        {
            // Null is treated as an empty bookmark, so clearing navigation writes an empty
            // fragment rather than throwing.
            if (bookmark == null)
                bookmark = new NavigationBookmark();

            // Equals compares only FolderId and PageName, so a bookmark differing only in
            // IsDesignerShown neither rewrites the URL nor refreshes the lock.
            if (!currentBookmark.Equals(bookmark))
            {
                // The field is updated before the host write; if that write raises
                // NavigationStateChanged, the handler then parses an equal bookmark and stops
                // without opening the folder again.
                currentBookmark = bookmark;
                this.UpdateHostNavigationState(this.BuildFragmentFromBookmark(currentBookmark));
                SilverApplication.Current.RefreshLock();
            }
        }
        
        /// <summary>
        /// Update navigation state for designer
        /// </summary>
        /// <param name="designerInformation"></param>
        internal void UpdateDesignerNavigationState(DesignerInformation designerInformation)
        {
            if (designerInformation != null)
            {
                // Designer state is not part of bookmark equality, so the fragment is rewritten
                // here directly instead of going through UpdateNavigationState; the designer is
                // always recorded in Edit mode.
                DesignerInfo info = new DesignerInfo(designerInformation);
                info.DesignerAction = DesignerAction.Edit;
                this.designerInfo = info;
                this.UpdateHostNavigationState(BuildFragmentFromBookmark(this.currentBookmark));
            }
        }

        /// <summary>
        /// Resets designer information for navigation state bookmark
        /// </summary>
        internal void ResetDesignerNavigationState()
        {
            // Dropping the designer makes the next fragment carry only folder, page and Chrome.
            this.designerInfo = null;
            this.UpdateHostNavigationState(BuildFragmentFromBookmark(this.currentBookmark));
        }

        /// <summary>
        /// Builds the current bookmark.
        /// </summary>
        /// <returns></returns>
        internal NavigationBookmark BuildCurrentBookmark()
        {
            // Parsing the live host state also resets Chrome and FlowRuntimeInfo and may rewrite
            // the host state, so this is not a pure read.
            return this.BuildBookmarkFromFragment(Application.Current.Host.NavigationState);
        }
        #endregion

        #region Internal Properties
        
        /// <summary>
        /// Current bookmark (e.g. folder, page)
        /// </summary>
        internal NavigationBookmark CurrentBookmark
        {
            get { return this.currentBookmark; }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Handles the <see cref="SilverlightHost.NavigationStateChanged"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">A <see cref="NavigationStateChangedEventArgs"/>
        /// that contains the event data.</param>
        private void OnHostNavigationStateChanged(object sender, NavigationStateChangedEventArgs e)
        {
            if (this.isEnabled)
            {
                // Parsing here also updates Chrome, DesignerInfo and FlowRuntimeInfo before the
                // comparison below.
                NavigationBookmark bookmark = this.BuildBookmarkFromFragment(Application.Current.Host.NavigationState);

                if (!currentBookmark.Equals(bookmark))
                {
                    // Stores the new bookmark and writes it back in normalized form before the
                    // folder is opened.
                    this.UpdateNavigationState(bookmark);
                    NavigateToFolder.OpenFolder(bookmark.FolderId, bookmark.PageName);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the host's navigation state.
        /// </summary>
        /// <param name="state">The new state.</param>
        private void UpdateHostNavigationState(string state)
        {
            if (this.isEnabled)
            {
                // The host state is written only when the HTML bridge is enabled.
                if (HtmlPage.IsEnabled)
                    Application.Current.Host.NavigationState = state;
            }
        }

        /// <summary>
        /// Converts a friendly URL to a <see cref="NavigationBookmark" />.
        /// </summary>
        /// <param name="fragment">The fragment.</param>
        /// <returns></returns>
        private NavigationBookmark BuildBookmarkFromFragment(string fragment)
        {
            NavigationBookmark bookmark = new NavigationBookmark();
            
            fragment = GetUnescapedFragment(fragment);

            // NOTE: Remember browsers often ignore hash so this method should always be
            //       interpreting all URLs the same. Do not add any implications based off
            //       where the hash is placed (e.g. before ?) or something.
            IDictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Empty pieces, as from "a&&b" or a trailing "&", are skipped; a repeated key makes
            // Dictionary.Add throw ArgumentException, whatever its letter case.
            foreach (string param in fragment.Split("&".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                int equalsIndex = param.IndexOf("=");

                // A bare key such as "Chrome" is stored with an empty value.
                if (-1 == equalsIndex)
                {
                    parameters.Add(param, string.Empty);
                }
                else
                {
                    // Only the first "=" splits, so "PageName=a=b" gives the page name "a=b".
                    parameters.Add(param.Substring(0, equalsIndex), param.Substring(equalsIndex + 1));
                }
            }

            if (parameters.ContainsKey(FolderIdParamName))
            {
                bookmark.FolderId = parameters[FolderIdParamName];
            }

            if (parameters.ContainsKey(PageNameParamName))
            {
                bookmark.PageName = parameters[PageNameParamName];
            }

            // Chrome is reset to null when absent, so every parse can raise ChromeChanged.
            if (parameters.ContainsKey(ChromeParamName))
                this.Chrome = parameters[ChromeParamName];
            else
                this.Chrome = null;
            
            FlowRuntimeInfo runtimeFlowInfo = null;
            DesignerInfo designerInfo = null;

            // Later designer keys override earlier ones, in the order FlowId, RuleId, FormId, then
            // PageId or ReportId; for example "FlowId=1&FormId=2" yields a Form designer with id
            // 2.
            if (parameters.ContainsKey(FlowIdParamName))
            {
                designerInfo = new DesignerInfo();
                designerInfo.DesignerToShow = DesignerToShow.Flow;
                designerInfo.RegistrationId = parameters[FlowIdParamName];
            }

            if (parameters.ContainsKey(FlowTrackingId))
            {
                runtimeFlowInfo = new FlowRuntimeInfo();

                runtimeFlowInfo.FlowTrackingId = parameters[FlowTrackingId];

                // A step id is read only when a flow tracking id is present.
                if (parameters.ContainsKey(StepTrackingId))
                    runtimeFlowInfo.StepTrackingId = parameters[StepTrackingId];
            }

            if (parameters.ContainsKey(RuleIdParamName))
            {
                designerInfo = new DesignerInfo();
                designerInfo.DesignerToShow = DesignerToShow.Rule;
                designerInfo.RegistrationId = parameters[RuleIdParamName];
            }

            if (parameters.ContainsKey(FormIdParamName))
            {
                designerInfo = new DesignerInfo();
                designerInfo.DesignerToShow = DesignerToShow.Form;
                designerInfo.RegistrationId = parameters[FormIdParamName];
            }

            // PageId wins over ReportId: with both present, only the page designer is taken.
            if (parameters.ContainsKey(PageIdParamName))
            {
                designerInfo = new DesignerInfo();
                designerInfo.DesignerToShow = DesignerToShow.Page;
                designerInfo.RegistrationId = parameters[PageIdParamName];
            }

            else if (parameters.ContainsKey(ReportIdParamName))
            {
                designerInfo = new DesignerInfo();
                designerInfo.DesignerToShow = DesignerToShow.Report;
                designerInfo.RegistrationId = parameters[ReportIdParamName];
            }


            // A parsed designer starts in Run and switches to Edit only on an explicit
            // Action=Edit.
            if (designerInfo != null)
            {
                designerInfo.DesignerAction = DesignerAction.Run;

                if (parameters.ContainsKey(ActionParamName))
                {
   	                string designerAction = parameters[ActionParamName];

                    if (string.Compare(NavigationStateHelper.EditValueName, designerAction, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        designerInfo.DesignerAction = DesignerAction.Edit;
                    }
                }
            }

            // A designer already held takes precedence: the parsed one is discarded and the host
            // fragment is rewritten from this bookmark plus the existing designer.
            if (this.DesignerInfo != null)
            {
                this.UpdateHostNavigationState(this.BuildFragmentFromBookmark(bookmark));
            }
            else
            {
                this.DesignerInfo = designerInfo;
            }

            this.FlowRuntimeInfo = runtimeFlowInfo;

            return bookmark;
        }

        /// <summary>
        /// Converts a <see cref="NavigationBookmark" /> to a friendly URL.
        /// </summary>
        /// <param name="bookmark">The bookmark.</param>
        /// <returns></returns>
        private string BuildFragmentFromBookmark(NavigationBookmark bookmark)
        {
            StringBuilder fragment = new StringBuilder();

            // PageName is written only together with a non-empty FolderId; a bookmark with just a
            // page name contributes nothing.
            if (!string.IsNullOrEmpty(bookmark.FolderId))
            {
                fragment.AppendFormat("#{0}={1}", NavigationStateHelper.FolderIdParamName, bookmark.FolderId);
                fragment.AppendFormat("&{0}={1}", NavigationStateHelper.PageNameParamName, NavigationStateHelper.GetEncodedPageName(bookmark.PageName));
            }

            // The separator depends on what came before: "#" if this is the first parameter,
            // otherwise "&".
            if (!string.IsNullOrEmpty(this.Chrome))
                fragment.AppendFormat("{0}Chrome={1}", fragment.Length > 0 ? "&" : "#", this.Chrome);

            // For example, folder "abc", page "Home", Chrome "none" and a Flow designer with id
            // "42" in Edit give "#FolderId=abc&PageName=Home&Chrome=none&FlowId=42&Action=Edit"
            // before escaping.
            if (this.DesignerInfo != null)
            {
                string registrationId = null;

                if (this.DesignerInfo.DesignerToShow == DesignerToShow.Flow)
                {
                    // The variable holds the query key for the designer type, and stays null when
                    // the designer has no RegistrationId, so no designer pair is written.
                    registrationId = this.DesignerInfo.RegistrationId != null ? NavigationStateHelper.FlowIdParamName : null;
                }
                else if (this.DesignerInfo.DesignerToShow == DesignerToShow.Rule)
                {
                    registrationId = this.DesignerInfo.RegistrationId != null ? NavigationStateHelper.RuleIdParamName : null;
                }
                else if (this.DesignerInfo.DesignerToShow == DesignerToShow.Page)
                {
                    registrationId = this.DesignerInfo.RegistrationId != null ? NavigationStateHelper.PageIdParamName : null;
                }
                else if (this.DesignerInfo.DesignerToShow == DesignerToShow.Form)
                {
                    registrationId = this.DesignerInfo.RegistrationId != null ? NavigationStateHelper.FormIdParamName : null;
                }
                else if (this.DesignerInfo.DesignerToShow == DesignerToShow.Report)
                {
                    registrationId = this.DesignerInfo.RegistrationId != null ? NavigationStateHelper.ReportIdParamName : null;
                }

                // An unmatched designer type also leaves this null and nothing is appended.
                if (string.IsNullOrEmpty(registrationId) == false)
                {
                    // The designer is written with Action=Run when it runs and Action=Edit
                    // otherwise, e.g. "&FlowId=42&Action=Edit".
                    fragment.AppendFormat(
                        "{0}{1}={2}&{3}={4}",
                        fragment.Length > 0 ? "&" : "#",
                        registrationId,
                        this.DesignerInfo.RegistrationId,
                        NavigationStateHelper.ActionParamName,
                        this.DesignerInfo.DesignerAction == DesignerAction.Run ? NavigationStateHelper.RunValueName : NavigationStateHelper.EditValueName);
                }
            }

            // The returned text comes from the query component, so it carries no leading "#".
            return GetEscapedFragment(fragment.ToString());
        }

        /// <summary>
        /// Returns a url unescaped fragment for resolving URIs 
        /// </summary>
        /// <param name="fragment">The fragment.</param>
        /// <returns></returns>
        private static string GetUnescapedFragment(string fragment)
        {
            // Every "#" is removed and the "/" and "." tokens are restored; null becomes empty, so
            // it parses to no parameters.
            fragment = (fragment ?? string.Empty).Replace("#", "").Replace("~|~", "/").Replace("|~|", ".");

            // The text is parsed as the query of a placeholder URI; SafeUnescaped keeps escaped
            // any character that is reserved in a query, so an escaped "&" or "=" does not split
            // parameters.
            return new Uri("http://localhost/?" + fragment, UriKind.Absolute).GetComponents(UriComponents.Query, UriFormat.SafeUnescaped);
        }

        /// <summary>
        /// Returns a url escaped fragment for appending to the true fragment
        /// </summary>
        /// <param name="fragment">The fragment.</param>
        /// <returns></returns>
        private static string GetEscapedFragment(string fragment)
        {
            // Turning "#" into "?" makes the Uri parse the fragment as its query, which is all
            // this method returns.
            fragment = (fragment ?? string.Empty).Replace("#", "?");

            // After escaping, any remaining "/" and "." are replaced by tokens that
            // GetUnescapedFragment turns back.
            return new Uri("http://localhost/" + fragment, UriKind.Absolute).GetComponents(UriComponents.Query, UriFormat.UriEscaped).Replace("/", "~|~").Replace(".", "|~|");
        }

        private static string GetEncodedPageName(string pageName)
        {
            if (pageName == null)
                return null;

            // Besides "/" and ".", "&" is also tokenized, so a page name cannot split the fragment
            // into extra parameters; GetUnescapedFragment does not reverse the "&" token, which
            // GetDecodedPageName does.
            pageName = pageName.Replace("/", "~|~").Replace(".", "|~|").Replace("&", "||~");
            return pageName;
        }

        public static string GetDecodedPageName(string pageName)
        {
            // Reverses GetEncodedPageName; the argument must not be null, since Replace is called
            // on it directly.
            pageName = pageName.Replace("~|~", "/").Replace("|~|", ".").Replace("||~", "&");
            return pageName;
        }
        public static bool ContainsSpecialChars(string input)
        {
            // Matches any character other than an ASCII letter, digit or space, so "My Page" gives
            // false, "a.b" gives true and an empty string gives false.
            Regex pattern = new Regex("[^A-Za-z0-9 ]");

            if (pattern.IsMatch(input))
                return true;

            return false;
        }
        #endregion
    }
}
