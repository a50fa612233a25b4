/*
 * Report control whose content can be refreshed on request.
 */
namespace Welnotec.Designers.Reports.Controls
{
    public interface IRefreshable
    {
        void Refresh ();
    }
}
