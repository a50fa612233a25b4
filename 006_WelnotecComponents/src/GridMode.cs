namespace Welnotec.Components
{
    /// <summary>
    /// Define each DataGrid Mode are retain certain behavior
    /// </summary>
    public enum GridMode
    {
        /// <summary>
        /// Grid will always display information only and retains no selectable behavior
        /// </summary>
        OutputOnly,

        /// <summary>
        /// Grid will retain single item selection behavior that will populate selected item.
        /// </summary>
        SelectSingle,

        /// <summary>
        /// Grid will retain multi-select mode that will populate selected items.
        /// </summary>
        SelectMultiple,

        /// <summary>
        /// Grid will retain inline edit mode that will populate selected items.
        /// </summary>
        SelectWithInlineEdit,

        /// <summary>
        /// Grid will retain property grid edit mode that will populate selected items.
        /// </summary>
        SelectWithPopupEdit,

        /// <summary>
        /// Grid will output all of its items.
        /// </summary>
        EditableRows
    }
  
}
