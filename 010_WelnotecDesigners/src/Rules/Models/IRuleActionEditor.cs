/*
 * Rule action editor that is updated with an action model.
 */
namespace Welnotec.Designers.Rules.Models
{
    public interface IRuleActionEditor
    {
        void Update(ActionModel model);
    }
}
