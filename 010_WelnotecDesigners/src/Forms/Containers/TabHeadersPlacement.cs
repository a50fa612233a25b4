/*
 * Where tab headers sit in a form tab container: top or left.
 */
namespace Welnotec.Designers.Forms.Containers
{
    public enum TabHeadersPlacement
    {   [TransformToString("Top")]
        Top,
        [TransformToString("Left")]
        Left
    }
}
