namespace Welnotec.Components
{
    /// <summary>
    /// Starts at 1, so Middle is 2, Bottom is 3, and 0 names no member.
    /// </summary>
    public enum LabelVerticalAlignment
    {
        Top = 1,
        Middle,
        Bottom
    }
    
}
