namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Possible ways to render a container's background.
    /// </summary>
    public enum SilverContainerBackgroundType
    {
        /// <summary>
        /// Decides whether a color or an image setting applies to the background.
        /// </summary>
        Transparent,
        Color,
        Image
    }
}
