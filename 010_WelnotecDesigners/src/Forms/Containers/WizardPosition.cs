/*
 * Sides on which a form wizard can be placed; each value's TransformToString text equals its name.
 */
namespace Welnotec.Designers.Forms.Containers
{
    public enum WizardPosition
    {   
        [TransformToString("Right")]
        Right,
        [TransformToString("Top")]
        Top,
        [TransformToString("Bottom")]
        Bottom,
        [TransformToString("Left")]
        Left
    }
}
