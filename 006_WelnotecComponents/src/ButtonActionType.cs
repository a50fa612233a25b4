namespace Welnotec.Components
{
    // Enum for diff button action types
    public enum ButtonActionType
    {
        /// <summary>
        /// Custom is value 0, so an unset ButtonActionType defaults to it.
        /// </summary>
        Custom,
        Complete,
        Cancel
    }
}
