namespace Welnotec.Components
{
    /// <summary>
    /// Starts at 1, so Right is 2, Center is 3, and 0 names no member.
    /// </summary>
    public enum LabelAlignment
    {
        Left = 1,
        Right,
        Center
    }
    
}
