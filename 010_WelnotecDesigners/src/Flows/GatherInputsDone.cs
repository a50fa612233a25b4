/*
 * Callback reporting whether gathering inputs succeeded, together with the resulting editing
 * context.
 */
namespace Welnotec.Designers.Flows
{
    public delegate void GatherInputsDone(bool succeed, string editingContext);
}
