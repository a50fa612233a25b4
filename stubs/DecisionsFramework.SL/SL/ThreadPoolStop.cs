// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a pool can be stopped, which
// drops the work not yet started (the client's pools are stopped when a view or the application closes).
namespace DecisionsFramework.SL
{
    public partial interface IThreadPool
    {
        /// <summary>Drops the queued work that has not started and lets the workers end.</summary>
        void Stop();
    }
}
