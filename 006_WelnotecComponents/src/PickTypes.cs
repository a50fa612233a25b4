namespace Welnotec.Components
{
    // Enum for diff types of pick modes
    public enum PickTypes
    {
        /// <summary>
        /// PickType is value 0 and is the default for an unset PickTypes.
        /// </summary>
        PickType,
        DefinedColumn
    }
    
}
