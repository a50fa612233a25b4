/*
 * Polls the status of a pending server-side request and then runs one of three callbacks depending
 * on where it ended up. The two methods are identical except for which service they ask: one
 * queries DatabaseService, the other QueryDefinitionService, both with the shared
 * SilverServices.Context. Polling blocks the calling thread with Thread.Sleep, so a caller on the
 * UI thread freezes the UI for the whole wait.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Designers.DatabaseIntegration
{
    public class AsyncRequestHelper
    {
        /// <summary>
        /// Makes one status check up front plus at most maxNumberOfCheck more. For example, an
        /// interval of 500 and a maximum of 10 means up to 11 checks and about 5 seconds of sleep.
        /// A maximum of zero or less skips the loop, so a request still Pending goes straight to
        /// pendingAction.
        /// </summary>
        public static void WaitForDatabaseServiceRequest(string requestId, int millisecondsInterval, int maxNumberOfCheck, Action completeAction, Action pendingAction, Action failedAction)
        {
            RequestStatus status = SilverServices.DatabaseService.GetRequestStatus(SilverServices.Context, requestId);
            var count = 0;
            while (status == RequestStatus.Pending && count < maxNumberOfCheck)
            {
                System.Threading.Thread.Sleep(millisecondsInterval);
                status = SilverServices.DatabaseService.GetRequestStatus(SilverServices.Context, requestId);
                count++;
            }
            // A status that is still Pending after the last check runs pendingAction. A status
            // other than the three handled here runs no callback.
            switch (status)
            {
                case RequestStatus.Complete:
                    completeAction.Invoke();
                    break;
                case RequestStatus.Pending:
                    pendingAction.Invoke();
                    break;
                case RequestStatus.Failed:
                    failedAction.Invoke();
                    break;
            }
        }

        /// <summary>
        /// Uses the same check count and callback rules as WaitForDatabaseServiceRequest, but asks
        /// QueryDefinitionService for the status.
        /// </summary>
        public static void WaitForQueryServiceRequest(string requestId, int millisecondsInterval, int maxNumberOfCheck, Action completeAction, Action pendingAction, Action failedAction)
        {
            RequestStatus status = SilverServices.QueryDefinitionService.GetRequestStatus(SilverServices.Context, requestId);
            var count = 0;
            while (status == RequestStatus.Pending && count < maxNumberOfCheck)
            {
                System.Threading.Thread.Sleep(millisecondsInterval);
                status = SilverServices.QueryDefinitionService.GetRequestStatus(SilverServices.Context, requestId);
                count++;
            }
            switch (status)
            {
                case RequestStatus.Complete:
                    completeAction.Invoke();
                    break;
                case RequestStatus.Pending:
                    pendingAction.Invoke();
                    break;
                case RequestStatus.Failed:
                    failedAction.Invoke();
                    break;
            }
        }
    }
}
