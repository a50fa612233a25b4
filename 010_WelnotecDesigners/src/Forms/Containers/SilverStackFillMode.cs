namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Possible strategies for a stack to enforce when adding new controls.
    /// </summary>
    public enum SilverStackFillMode
    {
        /// <summary>
        /// The strings differ from the member names for the two multi-word values, so match on the
        /// strings with care.
        /// </summary>
        [TransformToString("Scroll")]
        Scroll,
        [TransformToString("Expand Children Then Scroll")]
        ExpandChildrenThenScroll,
        [TransformToString("Fit Children")]
        FitChildren
    }
}
