// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a pool that runs work on
// background threads and reports when each piece is done.
using System;
using System.ComponentModel;

namespace DecisionsFramework.SL
{
    public partial interface IThreadPool
    {
        /// <summary>
        /// Starts <paramref name="work"/> and returns; when it has run, <paramref name="completed"/> gets its
        /// outcome (Error holds the exception it threw, if any).
        /// </summary>
        void RunAsync(Action work, Action<RunWorkerCompletedEventArgs> completed);
    }
}
