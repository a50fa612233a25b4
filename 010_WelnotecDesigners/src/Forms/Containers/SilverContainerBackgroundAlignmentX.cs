namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Possible horizontal aligmments of the container's background image.
    /// </summary>
    public enum SilverContainerBackgroundAlignmentX
    {
        /// <summary>
        /// Left, Center and Right are the only horizontal placements offered.
        /// </summary>
        Left,
        Center,
        Right
    }
}
