namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Possible vertical alignments of a container's background image.
    /// </summary>
    public enum SilverContainerBackgroundAlignmentY
    {
        /// <summary>
        /// Top, Center and Bottom are the only vertical placements offered.
        /// </summary>
        Top,
        Center,
        Bottom
    }
}
