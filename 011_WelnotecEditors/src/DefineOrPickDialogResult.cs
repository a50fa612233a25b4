/*
 * Three outcomes of a define-or-pick dialog; None is the default value.
 */
namespace Welnotec.Editors
{
    public enum DefineOrPickDialogResult
    {
        None, Picked, Defined
    }
}
