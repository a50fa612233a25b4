namespace NorbeTix.UI.Themes
{
    /// <summary>
    /// Unset means no background has been chosen.
    /// </summary>
    public enum Background
    {
        Unset,
        Light,
        Dark,
        Alternate,
        /// <summary>
        /// Panels that keep one look whatever surrounds them (e.g. a designer's sidebar).
        /// </summary>
        Static
    }
}
