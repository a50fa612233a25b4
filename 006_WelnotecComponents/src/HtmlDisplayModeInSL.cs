namespace Welnotec.Components
{
    /// <summary>
    /// Popup is 0 by position, making it the default when nothing is set.
    /// </summary>
    public enum HtmlDisplayModeInSL
    {
        /// <summary>
        /// opens HTML within a Silverlight dialog that opens on top of the current page
        /// </summary>
        Popup,

        /// <summary>
        /// opens HTML in-line with the rest of the Silverlight page
        /// </summary>
        InlineWithContent
    }
}
