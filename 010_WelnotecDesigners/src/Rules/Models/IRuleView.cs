/*
 * Rule view setting that tells whether editing uses popups.
 */
namespace Welnotec.Designers.Rules.Models
{
    public interface IRuleView
    {
        bool UsePopupEditing { get; }
    }
}
