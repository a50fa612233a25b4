namespace Welnotec.Components
{
    // Enum for diff types of pick modes
    public enum PickTypes
    {
        /// <summary>
        /// Static (a picked type) is value 0 and is the default for an unset PickTypes.
        /// </summary>
        Static,
        DefinedColumn
    }
    
}
