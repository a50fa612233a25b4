namespace Welnotec.Designers.Flows.QuickAdd
{
    /// <summary>
    /// Data node types used in Flow's QuickAdd.
    /// </summary>
    public enum QuickAddDataNodeType
    {
        /// <summary>
        /// Top node that groups the other data node types.
        /// </summary>
        Root,
        /// <summary>
        /// Represent all data variables recursively.
        /// </summary>
        AllData,
        /// <summary>
        /// Data exposed as outputs of individual steps, in contrast to AllData.
        /// </summary>
        FromSteps,
    }
}
