namespace Welnotec.Components
{
    /// <summary>
    /// 0 is the unset value (NotSet, named Default, Auto or None by some callers); Top is 1, Middle 2 (also named
    /// Center), Bottom 3; the Vertical* names are the same values.
    /// </summary>
    public enum LabelVerticalAlignment
    {
        NotSet = 0,
        Default = NotSet,
        Auto = NotSet,
        None = NotSet,
        Top = 1,
        Middle,
        Bottom,
        Center = Middle,
        VerticalTop = Top,
        VerticalCenter = Middle,
        VerticalBottom = Bottom
    }
    
}
