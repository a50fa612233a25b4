namespace Welnotec.Components
{
    /// <summary>
    /// Values are explicit, so members can be reordered without changing stored numbers.
    /// </summary>
    public enum HtmlSourceEnum
    {
        URL = 0,
        
        Data = 1,
        
        Static = 2
    }
}
