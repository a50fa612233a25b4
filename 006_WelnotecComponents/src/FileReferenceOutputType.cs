namespace Welnotec.Components
{
    /// <summary>
    /// Values start at 1, so a default of 0 matches none of these members.
    /// </summary>
    public enum FileReferenceOutputType
    { 
        Selectable = 1,

        Internal = 2,

        Url = 3
    }
}
