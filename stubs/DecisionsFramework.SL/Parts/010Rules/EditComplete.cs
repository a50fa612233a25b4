// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): how an edit of a context
// ended, and the call that tells a context provider so. Every caller imports DecisionsFramework.Design.Properties
// (flow, rule, form and mapping designers, dialogs of parts 006, 007, 011, 012), so the enum stands here.
namespace DecisionsFramework.Design.Properties
{
    public enum EditCompleteType { Save, Commit, Cancel, Saved, Cancelled, Normal, Complete, OK, Close, AcceptEdit, StopEdit }

    public static partial class ContextProviderEditCompleteExtensions
    {
        /// <summary>
        /// Ends the edit of a context: an edit that ends by saving or committing submits the pending values
        /// (Submit raises BeforeSubmit so editors push them first); a cancelled or closed edit submits nothing.
        /// Either way AfterEditComplete is told how the edit ended.
        /// </summary>
        public static void EditComplete(this IContextProvider provider, EditCompleteType type)
        {
            if (provider == null)
                return;
            switch (type)
            {
                case EditCompleteType.Cancel:
                case EditCompleteType.Cancelled:
                case EditCompleteType.Close:
                    break;
                default:
                    provider.Submit();
                    break;
            }
            RaiseAfterEditComplete(provider, type);
        }
    }
}
