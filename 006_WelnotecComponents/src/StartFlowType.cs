namespace Welnotec.Components
{
    /// <summary>
    /// Pick is 1 and GetFromData is 2 by position, and RunSame is the default.
    /// </summary>
    public enum StartFlowType
    {
        RunSame = 0,
        
        Pick,

        GetFromData
    }
}
