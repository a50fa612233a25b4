namespace Welnotec.Components
{
    /// <summary>
    /// This defines how user sees what is typed inside the password box.  
    /// </summary>
    public enum SilverPasswordChar
    {
        /// <summary>
        /// Show star instead of actual data.
        /// </summary>
        Asterisk = 1,
        /// <summary>
        /// Show Hash instead of actual data.
        /// </summary>
        Pound,
        /// <summary>
        /// Show X instead of actual data.
        /// </summary>
        X
    }
      
}
