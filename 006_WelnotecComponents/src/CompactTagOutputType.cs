namespace Welnotec.Components
{
    /// <summary>
    /// String is 0 and TagsData is 1, since no explicit values are given.
    /// </summary>
    public enum CompactTagOutputType
    {
        String,
        TagsData
    }
}
