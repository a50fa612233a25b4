/*
 * Gathers the change-notice names that the Html Display compares against to decide when to rebuild
 * its view. Each value must equal the exact string sent with the property change; the constant's
 * own name plays no part in matching.
 */
namespace Welnotec.Components
{
    /// <summary>
    /// Names of the properties whose change rebuilds the Html Display's view, as their change
    /// notices carry them.
    /// </summary>
    public static class PROPERTY
    {
        public const string SOURCE = "Source";
        public const string SLDISPLAY_MODE = "SLDisplayMode";
        public const string LINK_NAME = "LinkName";
        public const string POPUP_WIDTH = "PopupWidth";
        public const string POPUP_HEIGHT = "PopupHeight";
        /// <summary>
        /// Matching goes by the string IsChrome, whatever the constant is called.
        /// </summary>
        public const string IS_CHROMELESS = "IsChrome";
        public const string URL = "URL";
        public const string URL_SOURCE = "UrlSource";
        public const string URL_DATA_NAME = "UrlDataName";
        public const string RELATIVE_TO_BASE = "RelativeToBaseURL";
        public const string DATA_NAME = "DataName";
        public const string STATIC_HTML = "StaticHtml";
        public const string PADDING = "Padding";
        public const string BUTTON_PADDING_FOR_VALIDATION = "ButtonPaddingForValidation";
        public const string IS_ABSOLUTELY_POSITIONED = "IsAbsolutelyPositioned";
        public const string TOP = "Top";
        public const string LEFT = "Left";
        /// <summary>
        /// Carries RequestedWidth, the name in the change notice, rather than Width.
        /// </summary>
        public const string WIDTH = "RequestedWidth";
    }
}
