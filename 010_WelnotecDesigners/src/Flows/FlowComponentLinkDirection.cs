/*
 * Flag set for link direction; All (3) is Inbound (1) plus Outbound (2).
 */
using System;

namespace Welnotec.Designers.Flows
{
    [Flags]
    public enum FlowComponentLinkDirection
    {
        Inbound = 1,
        Outbound = 2,
        All = 3
    }
}
