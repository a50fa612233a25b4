/*
 * Exposes a remote context identifier for report designer code.
 */
namespace Welnotec.Designers.Reports.Core
{
    public interface IRemoteContextIDProvider
    {
        string RemoteContextID { get; }
    }
}
