/*
 * Owns the application's fixed worker pools plus pools created on demand by name, as one instance
 * built by the static constructor. The four fixed pools differ in worker limits: the reporting
 * pool has five workers, the general pool seven, the remote-context pool one, and the UI pool a
 * minimum of one. As an application service it rebuilds the pools on start and stops every pool,
 * named ones included, on stop.
 */
#region

using System.Collections.Generic;
using System.Windows;
using DecisionsFramework.SL;
using Welnotec.Core.Workers;
using ThreadPool = Welnotec.Core.Workers.ThreadPool;

#endregion

namespace Welnotec.Host.LocalServices
{
    public sealed class ApplicationThreadPool : IApplicationService
    {
        public static readonly ApplicationThreadPool Instance;

        private ThreadPool reportingThreadPool;
        private ThreadPool uiThreadPool;
        private ThreadPool threadPool;
        private ThreadPool remoteContextPool;
        private Dictionary<string, ThreadPool> pools;

        public IThreadPool ReportingThreadPool
        {
            get { return reportingThreadPool; }
        }

        public IThreadPool UIThreadPool
        {
            get { return uiThreadPool; }
        }

        public IThreadPool ThreadPool
        {
            get { return threadPool; }
        }

        public IThreadPool RemoteContextPool
        {
            get { return remoteContextPool; }
        }

        /// <summary>
        /// A name seen for the first time gets a new pool with one to seven workers; later calls
        /// with the same name return that same pool.
        /// </summary>
        public IThreadPool GetNamedPool(string poolName)
        {
            if (pools == null)
                pools = new Dictionary<string, ThreadPool>();
            if (!pools.ContainsKey(poolName))
                pools[poolName] = new ThreadPool() {MinWorkers = 1, MaxWorkers = 7};
            return pools[poolName];
        }

        static ApplicationThreadPool()
        {
            Instance = new ApplicationThreadPool();
        }

        private ApplicationThreadPool()
        {
            Initialize();
        }

        private void Initialize()
        {
            reportingThreadPool = new ThreadPool() {MinWorkers = 5, MaxWorkers = 5};
            // Only MinWorkers is set, so the UI pool's upper limit is whatever ThreadPool uses by
            // default.
            uiThreadPool = new ThreadPool {MinWorkers = 1};
            threadPool = new ThreadPool() { MinWorkers = 7, MaxWorkers = 7 };
            remoteContextPool = new ThreadPool() { MinWorkers = 1, MaxWorkers = 1 };
            // Initialize replaces the named-pool dictionary, so any named pools made earlier are
            // no longer returned by GetNamedPool.
            pools = new Dictionary<string, ThreadPool>();
        }

        internal void CancelCurrentWorkItems()
        {
            // Stop is called on the four fixed pools first, then on every named pool.
            reportingThreadPool.Stop();
            uiThreadPool.Stop();
            remoteContextPool.Stop();
            threadPool.Stop();
            if (pools != null)
            {
                foreach (var p in pools.Values)
                    p.Stop();
            }
        }

        #region IApplicationService Members

        void IApplicationService.StartService(ApplicationServiceContext context)
        {
            // Replaces every pool created by the constructor and empties the named pools, without
            // calling Stop on the earlier ones.
            Initialize();
        }

        void IApplicationService.StopService()
        {
            CancelCurrentWorkItems();
        }

        #endregion
    }
}
