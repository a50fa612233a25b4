namespace Welnotec.Components
{
    /// <summary>
    /// InputData is the default value 0, so an unset field reads as InputData. The wizard property grid
    /// names the same two sources FormValue and InputString.
    /// </summary>
    public enum DataFrom
    {
        InputData,
        
        ContextProviderId,
        FormValue = InputData,
        InputString = ContextProviderId
    }
}
