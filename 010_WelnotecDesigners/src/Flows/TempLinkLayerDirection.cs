/*
 * Direction of a temporary link layer: inbound or outbound.
 */
using Welnotec.Designers.Flows.Adorners;
using NorbeTix.UI.Tree;

namespace Welnotec.Designers.Flows
{
    public enum TempLinkLayerDirection
    {
        Inbound,
        Outbound
    }
}
