namespace Welnotec.Host.Actions.UI
{        
    /// <summary>
    /// The mode that determines the user befavior with regards to the use of the search.
    /// </summary>
    public enum UseSearchMode
    {
        /// <summary>
        /// Auto leaves the choice to the host, while Yes and No force the search on or off.
        /// </summary>
        Yes,
        No,
        Auto
    }	
}
