// Stand-in for the outside framework's per-thread disposables list (DecisionsFramework.Utilities.Service).
using System;
using System.Collections.Generic;
using System.Threading;

namespace DecisionsFramework.Utilities.Service
{
    public class ApiThreadCleaner
    {
        public static ApiThreadCleaner Instance { get; } = new ApiThreadCleaner();

        private readonly ThreadLocal<List<IDisposable>> disposables = new ThreadLocal<List<IDisposable>>(() => new List<IDisposable>());

        public void Add(IDisposable disposable) { disposables.Value.Add(disposable); }

        /// <summary>Hands over the disposables registered on this thread and empties the thread's list.</summary>
        public IDisposable[] GetList()
        {
            IDisposable[] result = disposables.Value.ToArray();
            disposables.Value.Clear();
            return result;
        }
    }
}
