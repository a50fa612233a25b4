// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a pool that runs work on
// background threads and reports when each piece is done.
using System;

namespace DecisionsFramework.SL
{
    public interface IThreadPool
    {
        /// <summary>Starts <paramref name="work"/> and returns; <paramref name="completed"/> gets the work's exception, or null.</summary>
        void RunAsync(Action work, Action<Exception> completed);
    }
}
