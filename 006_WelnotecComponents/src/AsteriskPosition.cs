namespace Welnotec.Components
{
    /// <summary>
    /// Where the label's asterisk stands.
    /// </summary>
    public enum AsteriskPosition
    {
    }
}
