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
        Alternate
    }
}
