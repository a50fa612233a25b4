namespace Welnotec.Components
{
    /// <summary>
    /// 0 is the unset value (NotSet, named Default, NotDefined or None by some callers); Left is 1, Right 2, Center 3.
    /// </summary>
    public enum LabelAlignment
    {
        NotSet = 0,
        Default = NotSet,
        NotDefined = NotSet,
        None = NotSet,
        Left = 1,
        Right,
        Center
    }
    
}
