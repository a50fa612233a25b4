/*
 * Kinds of validation watcher messages: an add or a delete.
 */
namespace Welnotec.Designers.Common.Validation
{
    public enum ValidationWatcherMessageType
    {
        Add,
        Delete
    }
}
