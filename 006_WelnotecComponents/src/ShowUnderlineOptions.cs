namespace Welnotec.Components
{
    /// <summary>
    /// When a hyperlink's text is underlined.
    /// </summary>
    public enum ShowUnderlineOptions
    {
    }
}
