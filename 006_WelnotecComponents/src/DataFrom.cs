namespace Welnotec.Components
{
    /// <summary>
    /// Object is the default value 0, so an unset field reads as Object.
    /// </summary>
    public enum DataFrom
    {
        Object,
        
        ContextProviderId
    }
}
