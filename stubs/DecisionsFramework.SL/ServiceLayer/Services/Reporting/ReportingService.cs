// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// ReportingService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Reporting
{
    public partial interface IReportingServiceContract
    {
        void UpdateInlineMergeFieldData(AbstractUserContext userContext, string reportContextId, string columnContextId, string content);
    }

    public partial class ReportingServiceClient : ServiceClientBase<IReportingServiceContract>
    {
        public void UpdateInlineMergeFieldData(AbstractUserContext userContext, string reportContextId, string columnContextId, string content)
        {
            Invoke("UpdateInlineMergeFieldData", s => s.UpdateInlineMergeFieldData(userContext, reportContextId, columnContextId, content));
        }
    }
}
