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
        InfoOnly,

        /// <summary>
        /// Grid will retain single item selection behavior that will populate selected item.
        /// </summary>
        SingleSelect,

        /// <summary>
        /// Grid will retain multi-select mode that will populate selected items.
        /// </summary>
        MultipleSelect,

        /// <summary>
        /// Grid will retain inline edit mode that will populate selected items.
        /// </summary>
        InlineEdit,

        /// <summary>
        /// Grid will retain property grid edit mode that will populate selected items.
        /// </summary>
        PropertyGridEdit,

        /// <summary>
        /// Grid will output all of its items.
        /// </summary>
        OutputAll
    }
  
}
