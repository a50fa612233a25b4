namespace Welnotec.Components
{
    /// <summary>
    /// Define behavior on how many item can be select.
    /// </summary>
    public enum OutputSelectionType
    {
        /// <summary>
        /// User can select a single item.
        /// </summary>
        SingleSelect = 0,

        /// <summary>
        /// User can select multiple items.
        /// </summary>
        MultipleSelect = 1
    }   
}
