/*
 * Internal editor kinds for action models: Auto, Edit, and PickFlow.
 */
namespace Welnotec.Designers.Rules.Models
{
    internal enum ActionModelEditorType
    {
        Auto,
        Edit,
        PickFlow
    }
}
