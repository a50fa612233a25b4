/*
 * A tree model filled asynchronously: callers call Initialize, then wait for Initialized or
 * InitializeError, and IsInitialized reports whether loading has finished.
 */
using System;

namespace NorbeTix.UI.Tree
{
    public interface ISilverTreeAsyncModel : ISilverTreeModel
    {
        void Initialize();

        event EventHandler Initialized;
        event EventHandler<NorbeTix.UI.Tree.SilverTreeAsyncModelErrorArgs> InitializeError;

        bool IsInitialized { get; }
    }
}
