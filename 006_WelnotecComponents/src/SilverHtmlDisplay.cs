/*
 * A form component that shows HTML either inline in a scrolling rich text box or as a hyperlink
 * that opens the HTML in a popup window. The HTML comes from one of three sources: a URL, which is
 * either typed in or supplied as workflow data; an HTML string supplied as data; or static HTML
 * entered at design time. Designer property changes and incoming form data both lead to
 * InitializeView, which rebuilds the displayed content. URL content is fetched on a background
 * thread and then sent back to the UI thread before it is shown. Validation reports the field that
 * the chosen source requires.
 */
using C1.Silverlight.RichTextBox;
using NorbeTix.UI;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace Welnotec.Components
{
    [SilverComponent("Html Display")]
    [Writable]
    [CategoryClassification(0, new string[] { SOURCE_CATEGORY })]
    [CategoryClassification(1, new string[] { DISPLAY_CATEGORY })]
    [CategoryClassification(2, new string[] { DIALOG_CATEGORY })]
    public class SilverHtmlDisplay : ContentBase<ScrollViewer>, ISilverFormDataConsumer, IDataConsumer
    {
        // Starts at 300 by 300. The click handler is attached on Loaded, not here, so design-time
        // instances never get a working link.
        public SilverHtmlDisplay() : base(new Size(300, 300))
        {
            Loaded += OnLoaded;
        }

        #region Properties
        private const string DISPLAY_CATEGORY = "Display Mode";
        private const string SOURCE_CATEGORY = "Source";
        private const string DIALOG_CATEGORY = "Dialog Display";
        // Backing fields for the designer properties below. Each setter raises its own change
        // notification, which OnPropertyChanged may turn into a view rebuild.
        HtmlSourceEnum source;
        HtmlDisplayModeInSL slDisplayType;
        HtmlDisplayModeInMVC mvcDisplayType;
        HtmlDisplayUrlSource displayUrlSource;
        string linkName;
        bool useFormFont;
        LabelAttributes linkFontAttributes;
        int popupHeight;
        int popupWidth;
        string cssClass;

        // Both controls are created once and reused. InitializeView swaps one of them in as the
        // scroll viewer's content, depending on the display mode.
        HyperlinkButton hyperLink = new HyperlinkButton();
        C1RichTextBox htmlView = new C1RichTextBox();

        [WritableValue]       
        [PropertyClassification(0, "Display Mode In Silverlight Portal", new string[] { DISPLAY_CATEGORY })]
        [EnumEditor(SelectStringEditorType.Dropdown, true)]
        public HtmlDisplayModeInSL SLDisplayMode
        {
            get { return slDisplayType; }
            set
            {
                slDisplayType = value;
                OnPropertyChanged("SLDisplayMode");
                // ShowDialogSettings is derived from both display modes, so it is re-notified
                // whenever either mode changes.
                OnPropertyChanged("ShowDialogSettings");
            }
        }

        [WritableValue]      
        [PropertyClassification(1, "Display Mode In Html Portal", new string[] { DISPLAY_CATEGORY })]
        [EnumEditor(SelectStringEditorType.Dropdown, true)]
        public HtmlDisplayModeInMVC MvcDisplayMode
        {
            get { return mvcDisplayType; }
            set
            {
                mvcDisplayType = value;
                OnPropertyChanged("MvcDisplayMode");
                OnPropertyChanged("ShowDialogSettings");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Source Type", new string[] { "Common Properties" })]
        public HtmlSourceEnum Source
        {
            get { return source; }
            set
            {
                source = value;
                // SOURCE_CATEGORY holds "Source", so this raises the change notification for this
                // property's own name. ShowUrlData is notified as well because it depends on
                // Source.
                OnPropertyChanged(SOURCE_CATEGORY);
                OnPropertyChanged("ShowUrlData");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("Source", HtmlSourceEnum.Url, false)]
        [PropertyClassification(11, "Url Source", new string[] { "Common Properties" })]
        public HtmlDisplayUrlSource UrlSource
        {
            get { return displayUrlSource; }
            set
            {
                displayUrlSource = value;
                OnPropertyChanged("UrlSource");
                // ShowUrlData also depends on UrlSource, so changing the URL source refreshes
                // anything bound to it.
                OnPropertyChanged("ShowUrlData");
               
            }
        }

        // View
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Combobox, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
        
        // Dialog Tempate
        [PropertyHidden]
        public bool ShowDialogSettings
        {
            get
            {
                // True when either portal shows the content as a popup. For example, inline in
                // Silverlight but popup in the HTML portal still yields true.
                return SLDisplayMode == HtmlDisplayModeInSL.Popup || MvcDisplayMode == HtmlDisplayModeInMVC.Popup;
            }
        }

        // Source Html
        [PropertyHidden]
        public bool ShowUrlData
        {
            // Only the Url source with a workflow-supplied URL makes this true. InputData and
            // ConsumeData use it to decide whether a URL data input exists at all.
            get { return Source == HtmlSourceEnum.Url && UrlSource == HtmlDisplayUrlSource.FromWorkflow; }
        }

        [WritableValue]
        [PropertyClassification(1, "Link Name", new string[] { "Common Properties" })]
        public string LinkName
        {
            get
            {
                // The getter writes the default back into the field. Assigning null or ""
                // therefore reads back as "Open", and ShowHyperLink always has a caption.
                if (string.IsNullOrEmpty(linkName))
                    linkName = "Open";
                return linkName;
            }
            set
            {
                linkName = value;
                OnPropertyChanged("LinkName");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Link Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LinkFontAttributes
        {
            // The stored attributes are passed together with useFormFont, and the result is
            // returned as is. ShowHyperLink still checks it for null before styling the link.
            get { return GetLabelAttributes(useFormFont, linkFontAttributes); }
            set
            {
                // A null assignment is replaced by a fresh LabelAttributes, so the field is never
                // null after the setter runs.
                if (value == null)
                    linkFontAttributes = new LabelAttributes();
                else
                    linkFontAttributes = value;
                OnPropertyChanged("LinkFontAttributes");
            }
        }
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // Both names are passed because the LinkFontAttributes getter depends on
                // useFormFont.
                ChangeProperty(ref useFormFont, value, "UseFormFont", "LinkFontAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Window Height", new string[] { DIALOG_CATEGORY, "View" })]
        public int PopupHeight
        {
            get
            {
                return popupHeight;
            }
            set
            {
                // The equality check skips notifications and the view rebuild they trigger when
                // the value does not change.
                if (popupHeight == value) return;
                popupHeight = value;
                OnPropertyChanged("PopupHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Window width", new string[] { DIALOG_CATEGORY, "View" })]
        public int PopupWidth
        {
            get
            {
                return popupWidth;
            }
            set
            {
                if (popupWidth == value) return;
                popupWidth = value;
                OnPropertyChanged("PopupWidth");
            }
        }

        // Backs IsChrome. The value is passed as the last argument to both popup helpers when the
        // link is clicked.
        bool isChromeless;
        [WritableValue]
        [PropertyClassification(3, "Is Chromeless", new string[] { DIALOG_CATEGORY, "View" })]
        public bool IsChrome
        {
            get
            {
                return isChromeless;
            }
            set
            {
                if (isChromeless == value) return;
                isChromeless = value;
                OnPropertyChanged("IsChrome");
            }
        }

        string url;
        [WritableValue]
        [PropertyHiddenByValue("ShowUrlData", false, false)]
        [PropertyHiddenByValue("Source", HtmlSourceEnum.Url, false)]
        [PropertyClassification(31, "URL", new string[] { "Common Properties" })]
        public string URL
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                OnPropertyChanged("URL");
            }
        }

        string urlDataName;

        [WritableValue]
        [PropertyHiddenByValue("ShowUrlData", true, false)]
        [PropertyHiddenByValue("Source", HtmlSourceEnum.Url, false)]
        [PropertyClassification(31, "URL DataName", new string[] { "Common Properties" })]
        public string UrlDataName
        {
            get
            {
                return urlDataName;
            }
            set
            {
                urlDataName = value;
                OnPropertyChanged("UrlDataName");
            }
        }

        bool isRelativeToBaseURL;
        [WritableValue]
        [PropertyClassification(32, "Is Relative To Base", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("Source", HtmlSourceEnum.Url, false)]
        public bool RelativeToBaseURL
        {
            get
            {
                return isRelativeToBaseURL;
            }
            set
            {
                if (isRelativeToBaseURL == value) return;
                isRelativeToBaseURL = value;
                OnPropertyChanged("RelativeToBaseURL");
            }
        }

        // Names the form data item whose string value ConsumeData stores as the HTML to display.
        [WritableValue]
        [PropertyHiddenByValue("Source", HtmlSourceEnum.Html, false)]
        [PropertyClassification(31, "HTML from Data", new string[] { "Common Properties" })]
        public string DataName
        {
            get
            {
                return dataName;
            }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        string staticHtml;
        string dataName;

        [WritableValue]
        [PropertyHiddenByValue("Source", HtmlSourceEnum.Static, false)]
        [PropertyClassification(31, "Static HTML", new string[] { "Common Properties" })]
        [RichTextInputEditor(true)]
        public string StaticHtml
        {
            get
            {
                return staticHtml;
            }
            set
            {
                staticHtml = value;
                OnPropertyChanged("StaticHtml");
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Handle when this component is loaded in the form.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The handler is removed before it is added, so the link keeps exactly one
            // subscription even if Loaded fires more than once.
            if (IsInDesignMode == false)
            {
                hyperLink.Click -= new RoutedEventHandler(OnHyperButtonClick);
                hyperLink.Click += new RoutedEventHandler(OnHyperButtonClick);
            }

        }

        /// <summary>
        /// Opens the popup window to diplay html.
        /// </summary>
        private void OnHyperButtonClick(object sender, RoutedEventArgs e)
        {
            if (IsInDesignMode == false)
            {
                switch (Source)
                {
                    case HtmlSourceEnum.Url:
                        // A workflow URL is whatever ConsumeData last stored in dataUrl. Before
                        // any data has arrived, this is unset.
                        string url = UrlSource == HtmlDisplayUrlSource.Static ? URL : dataUrl;
                        OpenHtmlHelper.OpenUrl(url, RelativeToBaseURL, PopupWidth, PopupHeight, IsChrome);
                        break;
                    case HtmlSourceEnum.Html:
                        // Live data HTML is used in test mode and on a running form; in any other
                        // state the popup shows the data name in brackets, for example "[Body]", or
                        // "[n/a]" when no name is set.
                        string dataHtmlOrPlaceholder = EnvironmentState == SilverEnvironmentState.Preview || EnvironmentState == SilverEnvironmentState.Runtime ? dataHtml : string.Format("[{0}]", string.IsNullOrEmpty(DataName) ? "n/a" : DataName); 
                        // The popup receives the same width, height and chrome flag in each source
                        // case.
                        OpenHtmlHelper.PopupHtml(dataHtmlOrPlaceholder, PopupWidth, PopupHeight, IsChrome);
                        break;
                    case HtmlSourceEnum.Static:
                        OpenHtmlHelper.PopupHtml(StaticHtml, PopupWidth, PopupHeight, IsChrome);
                        break;
                    default:
                        // Any source value not handled above surfaces as an exception on click.
                        throw new Exception("Unknown html source - " + Source);
                }               
            }
        }

        /// <summary>
        /// Initialize controls when loaded in a form.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // This styles the scroll viewer before the first InitializeView places content in it.
            ThemeManager.SetStyleKey(TypedContent, "TreeScrollViewer");
            InitializeView();
        }

        // The view is rebuilt only for property names in propsToRefresh. A change to any other
        // name leaves the current content in place.
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (propsToRefresh.Contains(e.PropertyName))
                InitializeView();
        }

        // This mixes literal names with PROPERTY constants. Only the string value of each entry
        // matters, because it is compared against the raised property name.
        string[] propsToRefresh = new string[] { "RenderMode", "RenderSource", "Popup", "HorizontalScroll", "VerticalScroll", "AutoWidth", "AutoHeight", "ScrollBarsPopupPadding", "AutoHidingEnabled", PROPERTY.SOURCE, PROPERTY.SLDISPLAY_MODE, PROPERTY.LINK_NAME, PROPERTY.POPUP_WIDTH, PROPERTY.POPUP_HEIGHT, PROPERTY.IS_CHROMELESS, PROPERTY.URL, PROPERTY.URL_SOURCE, PROPERTY.URL_DATA_NAME, PROPERTY.RELATIVE_TO_BASE, PROPERTY.DATA_NAME, PROPERTY.STATIC_HTML, PROPERTY.PADDING, PROPERTY.BUTTON_PADDING_FOR_VALIDATION, PROPERTY.IS_ABSOLUTELY_POSITIONED, PROPERTY.TOP, PROPERTY.LEFT, PROPERTY.WIDTH };
        // Both fields are written only by ConsumeData. They hold the latest string values received
        // for DataName and UrlDataName.
        string dataHtml, dataUrl;
        private void InitializeView()
        {
            // Only the Silverlight display mode is consulted here. Every value other than
            // InlineWithContent shows the hyperlink, and MvcDisplayMode has no effect on this
            // view.
            if(SLDisplayMode == HtmlDisplayModeInSL.InlineWithContent)
             InlineDisplay();
            else
             ShowHyperLink();
        }        

        private void ShowHyperLink()
        {
            LabelAttributes linkAttributes = LinkFontAttributes;
            if (linkAttributes != null)
            {
                hyperLink.FontFamily = new FontFamily(linkAttributes.FontFamily);
                hyperLink.FontSize = linkAttributes.FontSize;
                hyperLink.Foreground = ColorUtilities.GetBrush(linkAttributes.LabelColor);
                hyperLink.FontWeight = linkAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                hyperLink.FontStyle = linkAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                // Underlining is applied through a TextBlock's TextDecorations, so the caption is
                // wrapped in one instead of being set as plain string content.
                if (linkAttributes.IsUnderlined)
                {
                    TextBlock hyperLinkText = new TextBlock();
                    hyperLinkText.TextDecorations = TextDecorations.Underline;
                    hyperLinkText.Text = LinkName;
                    hyperLink.Content = hyperLinkText;
                }
                else
                    hyperLink.Content = LinkName;
            }
            else
            {
                hyperLink.Content = LinkName;
            }
            // This replaces any inline HTML view previously shown in the scroll viewer.
            TypedContent.Content = hyperLink;
        }

        private void InlineDisplay()
        {
            switch(Source)
            {
                // An empty static or data URL skips the fetch entirely, so whatever content was
                // shown before stays on screen.
                case HtmlSourceEnum.Url:
                    if (UrlSource == HtmlDisplayUrlSource.Static)
                    {
                        if (!string.IsNullOrEmpty(URL))
                            InlineDisplayFromUrl(URL);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(dataUrl))
                            InlineDisplayFromUrl(dataUrl);
                    }
                    break;
                case HtmlSourceEnum.Html:
                    // This mirrors the click handler. Live data HTML is used only in Preview and
                    // Runtime, and other states show the bracketed data name, for example "[Body]"
                    // or "[n/a]".
                    if(this.EnvironmentState == SilverEnvironmentState.Preview || this.EnvironmentState == SilverEnvironmentState.Runtime)
                    {
                        InlineDisplayWithHtml(dataHtml);
                    }
                    else
                    {
                        InlineDisplayWithHtml(string.Format("[{0}]", string.IsNullOrEmpty(DataName) ? "n/a" : DataName));
                    }
                    break;
                case HtmlSourceEnum.Static:
                    // Static HTML is shown as stored. An empty value still goes to the rich text
                    // box rather than falling back to the link.
                    InlineDisplayWithHtml(StaticHtml);
                    break;
                default:
                    throw new Exception("Unknown html source - " + Source);
            }

        }

        
        // When called on the UI thread, the method restarts itself on a background thread and
        // returns, so the network fetch never blocks the UI. The second pass takes the fetch path.
        private void InlineDisplayFromUrl(string url)
        {
            if(SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread(InlineDisplayFromUrl, url);
                return;
            }
            string html = string.Empty;
            try
            {
                html = SilverServices.TextMergeService.FetchHtmlFromUrl(SilverServices.Context, url);
            }
            catch(Exception ex)
            {                
                // On failure, the exception message is shown inline, wrapped in a paragraph
                // through the parameter form of InlineDisplayWithHtml. Nothing is rethrown.
                InlineDisplayWithHtml("<p>{0}</p>", ex.Message);
                return;
            }
            InlineDisplayWithHtml(html);
        }

        private void InlineDisplayWithHtml(string html, params string[] parameters)
        {
            // When called from a background thread, such as after a URL fetch, the call is sent
            // back to the UI thread with the same arguments before touching any controls.
            if(!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.SafeSend(InlineDisplayWithHtml, html, parameters);
                return;
            }
            // string.Format is applied only when parameters are given, so literal braces in
            // ordinary HTML are left alone. For example, "<style>p{color:red}</style>" passes
            // through unchanged, whereas formatting it would throw a FormatException on the
            // unmatched braces.
            string finalHtml = ArrayUtilities.IsEmpty(parameters)? html : string.Format(html, parameters);
            try
            {
                // If the rich text box rejects the HTML, the catch below falls back to showing the
                // hyperlink instead.
                RichAreaUtils.SetHtml(htmlView, finalHtml);
                TypedContent.Content = htmlView;
            }
            catch
            {
                ShowHyperLink();
            }
        }
        #endregion
        #region ISilverFormDataConsumer Members

        // Declares at most one string input. HTML data takes precedence over URL data, and the
        // result is null when the active source needs no data or its name is empty.
        public DataDescription[] InputData
        {
            get {
                if (Source == HtmlSourceEnum.Html && !string.IsNullOrEmpty(DataName))
                {
                    return new DataDescription[]
                    {
                        new DataDescription(DecisionsNativeType.String, dataName,
                            false, false, true)
                    };
                }
                else if (ShowUrlData && !string.IsNullOrEmpty(UrlDataName))
                {
                    return new DataDescription[]
                    {
                        new DataDescription(DecisionsNativeType.String, UrlDataName,
                            false, false, true)
                    };
                }
                else
                    return null;

            }
        }

        // Data arrives keyed by the names declared in InputData. Only the branch matching the
        // current source is checked.
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (Source == HtmlSourceEnum.Html && data.ContainsKey(DataName))
            {
                string dataString = data[DataName] as string;
                // A missing key or a non-string value leaves the previously stored HTML and the
                // current view unchanged.
                if (dataString != null)
                {
                    dataHtml = dataString;
                    InitializeView();
                }
            }
            else if (ShowUrlData && data.ContainsKey(UrlDataName))
            {
                string urlString = data[UrlDataName] as string;
                if (urlString != null)
                {
                    // Storing the URL and rebuilding the view triggers a fetch only in inline
                    // mode. In hyperlink mode, the stored URL is used at the next click.
                    dataUrl = urlString;
                    InitializeView();
                }
            }
        }

        #endregion


        #region IValidatable Members

        // Starts from the base class issues and adds one fatal issue when the field required by
        // the current source is empty. For example, Url with a Static URL source and a blank URL
        // reports "URL must be supplied". A source outside the three cases adds nothing.
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());
            switch(Source)
            {
                case HtmlSourceEnum.Url:
                    if(UrlSource == HtmlDisplayUrlSource.Static)
                    {
                        if (string.IsNullOrEmpty(URL))
                            issues.Add(new ValidationIssue(this, "URL must be supplied", null, BreakLevel.Fatal, "URL"));
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(UrlDataName))
                            issues.Add(new ValidationIssue(this, "URL Data name must be supplied", null, BreakLevel.Fatal, "UrlDataName"));
                    }
                    break;
                case HtmlSourceEnum.Html:
                    if (string.IsNullOrEmpty(DataName))
                        issues.Add(new ValidationIssue(this, "DataName must be supplied", null, BreakLevel.Fatal, "DataName"));
                    break;
                case HtmlSourceEnum.Static:
                     if (string.IsNullOrEmpty(StaticHtml))
                        issues.Add(new ValidationIssue(this, "HTML must be supplied", null, BreakLevel.Fatal, "StaticHtml"));
                    break;
            }
            return issues.ToArray();
        }
        #endregion
    }
}
