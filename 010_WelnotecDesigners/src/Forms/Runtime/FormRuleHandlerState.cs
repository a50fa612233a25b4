/*
 * Progress of a form rule handler: waiting, completed, or failed.
 */
namespace Welnotec.Designers.Forms.Runtime
{
    public enum FormRuleHandlerState
    {
        Waiting,
        Completed,
        Failed,
    }
}
