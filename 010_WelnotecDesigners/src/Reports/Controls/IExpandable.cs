/*
 * Report control that can be expanded on request.
 */
namespace Welnotec.Designers.Reports.Controls
{
    public interface IExpandable
    {
        void Expand();
    }
}
