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
        Single = 0,

        /// <summary>
        /// User can select multiple items.
        /// </summary>
        Multiple = 1,

        /// <summary>
        /// User checks items in a list; all checked items go out.
        /// </summary>
        List = 2,

        /// <summary>
        /// Selection is made in a view shown outside this client (the HTML portal).
        /// </summary>
        Complex = 3,

        /// <summary>
        /// Picking an item is an event of the form; one item goes out.
        /// </summary>
        Event = 4
    }   
}
