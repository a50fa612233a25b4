
/*
 * Hands out adorner managers, either the default one or one by id.
 */
namespace Welnotec.Designers.Flows.Adorners
{
    public interface IAdornerManagerFactory
    {
        IAdornerManager GetDefault();
        IAdornerManager GetById(string adornerid);
    }
}
