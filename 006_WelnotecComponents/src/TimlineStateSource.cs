namespace Welnotec.Components
{
    /// <summary>
    /// Where the folder timeline takes its states from: the folders' states, or the states defined on the component.
    /// </summary>
    public enum TimlineStateSource
    {
        Folders,
        Define
    }
}
