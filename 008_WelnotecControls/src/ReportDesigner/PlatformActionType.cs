/*
 * Turns a platform action string into typed settings. Every constructor passes the string to the
 * base constructor, which calls the virtual BuildParameters to split it into key/value pairs. It
 * then calls the abstract SetActionParameters to copy chosen keys into fields. These calls run
 * before derived constructor bodies, so any field set in such a body would overwrite the parsed
 * values. The base parses a URI query, the open-URL action reads only target and text keys, and
 * the default action also accepts a bare absolute HTTP or HTTPS string. With no pairs, the raw
 * string becomes the display text.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework;
namespace Welnotec.Controls.ReportDesigner
{
    public abstract class PlatformAction:IPlatformAction
    {
        /// <summary>
        /// Raw action string, kept so subclasses can fall back to it as display text.
        /// </summary>
        protected string platformUrl;
        protected string text;
        protected PlatformActionType platformActionType;

       
        /// <summary>
        /// Receives the output of BuildParameters; implementations must also handle an empty
        /// dictionary.
        /// </summary>
        protected abstract void SetActionParameters(IDictionary<string, string> keyValueDictionary);
       
        public PlatformAction(PlatformActionType platformActionType, string platformUrl)
        {
            this.platformActionType = platformActionType;
            this.platformUrl = platformUrl;
            this.ParsePlatformUrl();
        }

        protected void ParsePlatformUrl()
        {
            IDictionary<string, string> parametersAndValues = this.BuildParameters();
            SetActionParameters(parametersAndValues);
        }

        protected virtual  IDictionary<string, string> BuildParameters()
        {
            // Stays an empty case-insensitive dictionary for a null or empty string, or when
            // nothing follows '?'. Otherwise the helper's dictionary replaces it, so key case
            // handling then depends on that helper.
            var parametersAndValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string query = null;

            if (!string.IsNullOrEmpty(this.platformUrl))
            {
                var builder = new UriBuilder(platformUrl);

                // UriBuilder.Query keeps the leading '?', hence the length test; GetComponents
                // returns the query without it.
                if (builder.Query.Length > 1)
                { // more then just ?
                    query =  builder.Uri.GetComponents(UriComponents.Query, UriFormat.UriEscaped);
                } 

                if (!string.IsNullOrEmpty(query)) 
                {
                    parametersAndValues = StringUtils.UriQueryToDictionary(query);
                }
            }
            return parametersAndValues;
        }



        public string Text
        {
            get
            {
                return this.text;
            }

            protected set
            {
                this.text = value;
            }
        }

        public PlatformActionType PlatformActionType
        {
            get
            {
                return this.platformActionType;
            }
        }   
    }

    public class RunFlowPlatformAction : PlatformAction
    {
        private string flowId;
        private bool showUI;


        public RunFlowPlatformAction(string platformUrl)
            :base(PlatformActionType.RunFlow,platformUrl)
        {
        }

        /// <summary>
        /// Only runs once, from the base constructor, so fields not assigned here keep their
        /// defaults.
        /// </summary>
        protected override void SetActionParameters(IDictionary<string, string> keyValueDictionary)
        {
            if (keyValueDictionary.Count > 0)
            {
                string idVal = keyValueDictionary.ContainsKey("id") ? keyValueDictionary["id"] : null;
                // With parameters present, ShowUI becomes true when showUI is absent, takes the
                // parsed value when it is a valid boolean, and stays false for unparseable text
                // such as "yes". A missing text key becomes empty.
                string showUIVal = keyValueDictionary.ContainsKey("showUI") ? keyValueDictionary["showUI"] : null;
                string textVal = keyValueDictionary.ContainsKey("text") ? keyValueDictionary["text"] : string.Empty;
         
                this.text = textVal;
                this.flowId = idVal;
                if (!string.IsNullOrEmpty(showUIVal))
                {
                    bool showUIBool;
                    if (bool.TryParse(showUIVal, out showUIBool))
                    {
                        this.showUI = showUIBool;
                    }
                }
                else
                {
                    this.showUI = true;
                }
            }
            else
            {
                // With no parameters, the whole string is shown as text, with no flow id and
                // ShowUI false.
                this.text = this.platformUrl;
                this.flowId = null;
                this.showUI = false;
            }
        }

        public string FlowId
        {
            get { return flowId; }
            private set { flowId = value; }
        }

        public bool ShowUI
        {
            get { return showUI; }
            private set { showUI = value; }
        }
    }

    public class OpenUrlPlatformAction : PlatformAction
    {
        /// <summary>
        /// Keys shared with DefaultPlatformAction, which reuses them when building its own
        /// dictionary.
        /// </summary>
        protected const string targetKey = "target";
        protected const string textKey = "text";
        private string url;
        private bool showPopup;

        /// <summary>
        /// Lets DefaultPlatformAction reuse this parsing while reporting its own action type.
        /// </summary>
        protected OpenUrlPlatformAction(PlatformActionType platformActionType,string platformUrl)
            :base(platformActionType,platformUrl)
        {
        }


        public OpenUrlPlatformAction(string platformUrl)
            :this(PlatformActionType.OpenUrl, platformUrl)
        {
        }

        /// <summary>
        /// Accepts either "target|^|text" or a URI whose query holds target= and text= tokens. Any
        /// other query keys are ignored.
        /// </summary>
        protected override IDictionary<string, string> BuildParameters()
        {
            Dictionary<string, string> parametersAndValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string query = null;

            if (!string.IsNullOrEmpty(platformUrl))
            {
                if (platformUrl.IndexOf("|^|") > -1)
                {
                    string delimiter = "|^|";
                    // Splits at the first delimiter. For example, "Orders|^|Open orders" gives
                    // target "Orders" and text "Open orders"; any later delimiter stays in the
                    // text.
                    int index = platformUrl.IndexOf(delimiter);
                    string target = platformUrl.Substring(0, index);
                    string text = platformUrl.Substring(index + delimiter.Length);

                    parametersAndValues.Add(OpenUrlPlatformAction.targetKey, target);
                    parametersAndValues.Add(OpenUrlPlatformAction.textKey, text);
                }
                else
                {
                    var builder = new UriBuilder(platformUrl);

                    if (builder.Query.Length > 1)
                    { // more then just ?
                        query = builder.Uri.GetComponents(UriComponents.Query, UriFormat.UriEscaped);
                    }

                    if (!string.IsNullOrEmpty(query))
                    {

                        string targetToken = targetKey + "=";
                        string textToken = textKey + "=";
                        // Tokens are found by plain substring search, not by splitting pairs, and
                        // the values keep the URI escaping returned by GetComponents.
                        int targetTokenIndex = query.IndexOf(targetToken);
                        int textTokenIndex = query.IndexOf(textToken);

                        if (targetTokenIndex > -1)
                        {
                            string target = null;
                            // For "target=abc&text=Hi", the indexes are 0 and 11, so the length
                            // 11-0-1=10 takes "target=abc" without the '&'. When text is absent or
                            // comes first, the target runs to the end of the query.
                            if (targetTokenIndex < textTokenIndex)
                            {
                                target = query.Substring(targetTokenIndex, textTokenIndex - targetTokenIndex - 1);
                            }
                            else
                            {
                                target = query.Substring(targetTokenIndex);
                            }

                            parametersAndValues.Add(OpenUrlPlatformAction.targetKey, target.Substring(targetToken.Length));
                        }

                        if (textTokenIndex > -1)
                        {
                            string text = null;
                            if (textTokenIndex < targetTokenIndex)
                            {
                                // Mirror case: for "text=Hi&target=abc", the indexes are 0 and 8,
                                // so the length 7 takes "text=Hi" before "text=" is stripped to
                                // leave "Hi".
                                text = query.Substring(textTokenIndex, targetTokenIndex - textTokenIndex - 1);
                            }
                            else
                            {
                                text = query.Substring(textTokenIndex);
                            }

                            parametersAndValues.Add(OpenUrlPlatformAction.textKey, text.Substring(textToken.Length));
                        }
                    }

                }

            }

            return parametersAndValues;


        }

        protected override void SetActionParameters(IDictionary<string, string> keyValueDictionary)
        {
            // Url becomes null and the text empty when their keys are absent. ShowPopup changes
            // only when a showPopup key parses as a boolean; otherwise it keeps its default false.
            if (keyValueDictionary.Count > 0)
            {
                string targetVal = keyValueDictionary.ContainsKey(targetKey) ? keyValueDictionary[targetKey] : null;
                string textVal = keyValueDictionary.ContainsKey(textKey) ? keyValueDictionary[textKey] : string.Empty;
                string showPopupVal = keyValueDictionary.ContainsKey("showPopup") ? keyValueDictionary["showPopup"] : null;

                this.url = targetVal;
                this.text = textVal;
                if (!string.IsNullOrEmpty(showPopupVal))
                {
                    bool result;
                    if (bool.TryParse(showPopupVal, out result))
                    {
                        ShowPopup = result;
                    }
                }
            }
            else
            {
                // With no parameters, the raw string is the text and there is no URL to open.
                this.text = platformUrl;
                this.url = null;
                this.showPopup = false;
            }
        }

        public string Url
        {
            get { return url; }
            private set { url = value; }
        }

        public bool ShowPopup
        {
            get { return showPopup; }
            private set { showPopup = value; }
        }
    }

    public class DefaultPlatformAction : OpenUrlPlatformAction
    {
        public DefaultPlatformAction(string platformUrl)
            :base(PlatformActionType.Default,platformUrl)
        {
        }

        /// <summary>
        /// Never parses a query. A string without the delimiter is always used as the text, and it
        /// is also used as the target only when it is a valid web URL.
        /// </summary>
        protected override IDictionary<string, string> BuildParameters()
        {
            Dictionary<string, string> parametersAndValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (!string.IsNullOrEmpty(platformUrl))
            {
                if (platformUrl.IndexOf("|^|") > -1)
                {
                    string delimiter = "|^|";
                    int index = platformUrl.IndexOf(delimiter);
                    string target = platformUrl.Substring(0, index);
                    string text = platformUrl.Substring(index + delimiter.Length);

                    parametersAndValues.Add(DefaultPlatformAction.targetKey, target);
                    parametersAndValues.Add(DefaultPlatformAction.textKey, text);
                }
                else
                {
                    if (IsGeneralUrlValid(platformUrl))
                    {
                        // For example, "Report 5" yields only a text entry, so SetActionParameters
                        // leaves Url null while showing "Report 5".
                        parametersAndValues.Add(DefaultPlatformAction.targetKey, platformUrl);
                    }
                    parametersAndValues.Add(DefaultPlatformAction.textKey, platformUrl);
                }

            }

            return parametersAndValues;
        }

        private static bool IsGeneralUrlValid(string url)
        {
            Uri targetUrl;
            // Requires an absolute URI whose scheme is exactly http or https; relative paths and
            // other schemes are rejected.
            return Uri.TryCreate(url, UriKind.Absolute, out targetUrl) && (targetUrl.Scheme == Uri.UriSchemeHttp ||
                targetUrl.Scheme == Uri.UriSchemeHttps);
        }
    }
}
