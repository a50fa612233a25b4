namespace Welnotec.Components
{
    /// <summary>
    /// String is 0 and Tags is 1, since no explicit values are given.
    /// </summary>
    public enum CompactTagOutputType
    {
        String,
        Tags
    }
}
