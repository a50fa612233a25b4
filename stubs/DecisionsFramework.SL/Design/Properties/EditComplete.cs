// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): how an edit of a context
// ended, and the call that tells a context provider so. Every caller imports DecisionsFramework.Design.Properties
// (flow, rule, form and mapping designers, dialogs of parts 006, 007, 011, 012), so the enum stands here.
namespace DecisionsFramework.Design.Properties
{
    /// <summary>How an edit ended; the kinds combine (Save | Close: saved, then closed).</summary>
    [System.Flags]
    public enum EditCompleteType { Save = 1, Commit = 2, Cancel = 4, Saved = 8, Cancelled = 16, Normal = 32, Complete = 64, OK = 128, Close = 256, AcceptEdit = 512, StopEdit = 1024 }

    public static partial class ContextProviderEditCompleteExtensions
    {
        /// <summary>
        /// Ends the edit of a context: an edit that ends by saving or committing (any kind but Cancel, Cancelled
        /// and Close, also combined with them) submits the pending values (Submit raises BeforeSubmit so editors
        /// push them first); a cancelled or closed edit submits nothing. Either way AfterEditComplete is told how
        /// the edit ended.
        /// </summary>
        public static void EditComplete(this IContextProvider provider, EditCompleteType type)
        {
            if (provider == null)
                return;
            if ((type & ~(EditCompleteType.Cancel | EditCompleteType.Cancelled | EditCompleteType.Close)) != 0)
                provider.Submit();
            RaiseAfterEditComplete(provider, type);
        }
    }
}
