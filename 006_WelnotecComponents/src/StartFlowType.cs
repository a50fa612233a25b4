namespace Welnotec.Components
{
    /// <summary>
    /// SelectFlow is 1 and FlowInput is 2 by position, and StaticInput is the default.
    /// </summary>
    public enum StartFlowType
    {
        StaticInput = 0,
        
        SelectFlow,

        FlowInput
    }
}
