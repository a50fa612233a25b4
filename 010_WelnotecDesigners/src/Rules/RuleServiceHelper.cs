/*
 * Runs a caller-supplied call against a new rule edit service client on a background thread. Any
 * exception, from the client's construction or from the call, is shown in an error popup with the
 * given message and details.
 */
using System;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Rules
{
    public static class RuleServiceHelper
    {
        public static void ExecuteOnRuleEditService(Action<DecisionsFramework.Design.Flow.Service.RuleEditServiceClient> action, string errorMessage, string errorDetails)
        {
            // On the UI thread, the method hands itself and the same arguments to
            // SilverDispatcher.StartThread instead of doing the work here.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
                DecisionsFramework.SL.SilverDispatcher.StartThread(ExecuteOnRuleEditService, action, errorMessage, errorDetails);
            else
            {
                try
                {
                    DecisionsFramework.Design.Flow.Service.RuleEditServiceClient client = new DecisionsFramework.Design.Flow.Service.RuleEditServiceClient();
                    if (action != null)
                    {
                        action(client);
                        // GetNow runs only after a non-null action has completed without throwing.
                        NorbeTix.UI.Core.ClientEventsHandler.GetNow();
                    }
                }
                catch (Exception ex)
                {
                    SilverErrorPopup.ShowException(errorMessage, errorDetails, ex);
                }
            }
        }
    }
}
