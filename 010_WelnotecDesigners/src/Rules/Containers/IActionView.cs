/*
 * Rule designer view that identifies the action it shows.
 */
namespace Welnotec.Designers.Rules.Containers
{
    public interface IActionView
    {
        string ActionId { get; }
    }
}
