/*
 * Posts the action's message to Twitter and then shows a confirmation. The Tweet call runs inside
 * SilverInvoker.SafeExecuteAsync, and SilverDispatcher.Send then displays the "Tweet posted"
 * dialog.
 */
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.Twitter;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using Welnotec.Core.Helpers;

namespace Welnotec.Host.Actions.Handlers
{
    public class TweetActionHandler : BaseActionHandler
    {
        TwitterServiceClient ts = new TwitterServiceClient();

        public override void Execute(AbstractUserContext userContext, DecisionsFramework.ServiceLayer.Actions.BaseActionType action, string entityID, string entityTypeName, string folderID)
        {
            // The cast throws InvalidCastException if this handler receives any action type other
            // than TweetAction.
            TweetAction tweetAction = (TweetAction)action;
            SilverInvoker.SafeExecuteAsync(() =>
            {              
                ts.Tweet(tweetAction.Message);
                // This call is reached only after ts.Tweet returns without throwing, so the
                // confirmation never appears for a call that threw.
                SilverDispatcher.Send(() =>
                {
                    NorbeTix.UI.Dialogs.MessageDialog.Show("Tweet posted");
                });
            });

        }

    }
}
