namespace Welnotec.Components
{
    /// <summary>
    /// this enum defines how dialog or popup can exit.
    /// </summary>
    public enum AutoExitDisplayMode
    {
        Default = 0,
        /// <summary>
        /// auto close dialog or popup after timer completed or if other process finished before timer completed.
        /// </summary>
        Abortable = 1,
        /// <summary>
        /// auto close dialog or popup after timer completed and it will show always.
        /// </summary>
        NonAbortable = 2,
        /// <summary>
        /// auto close dialog or popup after timer completed but it will hide if other process finished before timer completed.
        /// </summary>
        NoTimer = 3
    }
}
