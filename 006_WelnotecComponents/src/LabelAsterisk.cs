namespace Welnotec.Components
{
    /// <summary>
    /// Whether the label shows a required-field asterisk.
    /// </summary>
    public enum LabelAsterisk
    {
        DoNotShow
    }
}
