// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): an approval chain, and the
// client-side helper the application installs for it.
using DecisionsFramework.Client;

namespace DecisionsFramework.ServiceLayer.Services.Approvals
{
    public partial class ApprovalChain
    {
        public static ApprovalChainClientSideHelper ClientSideHelper { get; set; }
    }
}
