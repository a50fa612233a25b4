/*
 * Chooses between wrapping and clipping text; Wrap is 0, the default, Clip 1.
 */
namespace Welnotec.Components
{
    public enum TextBehaviour
    {
        Wrap = 0,

        Clip
    }
}
