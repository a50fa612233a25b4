namespace Welnotec.Components
{
    /// <summary>
    /// Popup is 0 and Inline is 1, so an uninitialised value means Popup here.
    /// </summary>
    public enum HtmlDisplayModeInMVC
    {
        /// <summary>
        /// opens HTML within an MVC dialog that opens on top of the current page
        /// </summary>
        Popup,

        /// <summary>
        /// opens HTML in-line with the rest of the mobile page on a desktop or touchscreen device.
        /// </summary>
        Inline
    }
}
