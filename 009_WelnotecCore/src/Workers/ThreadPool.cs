namespace Welnotec.Core.Workers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using DecisionsFramework.SL;

    /// <summary>
    /// Runs queued work on its own background threads: at most MaxWorkers at once, and MinWorkers
    /// of them stay waiting for work when the queue is empty (the others end). Work runs in the
    /// order it was queued; its completion callback runs on the worker right after it, with the
    /// exception it threw in Error. Stop drops the work not yet started.
    /// </summary>
    public class ThreadPool : IThreadPool
    {
        private readonly object sync = new object();
        private readonly Queue<KeyValuePair<Action, Action<RunWorkerCompletedEventArgs>>> queue = new Queue<KeyValuePair<Action, Action<RunWorkerCompletedEventArgs>>>();
        private int workers;
        private int idleWorkers;
        private int generation;

        public ThreadPool()
        {
            MinWorkers = 0;
            MaxWorkers = Math.Max(1, Environment.ProcessorCount);
        }

        /// <summary>Workers kept waiting while there is no work.</summary>
        public int MinWorkers { get; set; }

        /// <summary>Most workers running at once.</summary>
        public int MaxWorkers { get; set; }

        public void RunAsync(Action work, Action<RunWorkerCompletedEventArgs> completed)
        {
            if (work == null)
                throw new ArgumentNullException("work");
            lock (sync)
            {
                queue.Enqueue(new KeyValuePair<Action, Action<RunWorkerCompletedEventArgs>>(work, completed));
                if (idleWorkers > 0)
                    Monitor.Pulse(sync);
                else if (workers < Math.Max(1, MaxWorkers))
                    StartWorker();
            }
        }

        // Called with sync held.
        private void StartWorker()
        {
            workers++;
            int myGeneration = generation;
            Thread thread = new Thread(() => WorkerLoop(myGeneration)) { IsBackground = true, Name = "ThreadPool worker" };
            thread.Start();
        }

        public void Stop()
        {
            lock (sync)
            {
                queue.Clear();
                generation++;
                Monitor.PulseAll(sync);
            }
        }

        private void WorkerLoop(int myGeneration)
        {
            while (true)
            {
                KeyValuePair<Action, Action<RunWorkerCompletedEventArgs>> item;
                lock (sync)
                {
                    while (queue.Count == 0)
                    {
                        if (myGeneration != generation || workers > MinWorkers)
                        {
                            workers--;
                            return;
                        }
                        idleWorkers++;
                        Monitor.Wait(sync);
                        idleWorkers--;
                    }
                    if (myGeneration != generation)
                    {
                        // A worker from before Stop woke for new work: a current one takes it.
                        workers--;
                        StartWorker();
                        return;
                    }
                    item = queue.Dequeue();
                }

                Exception error = null;
                try
                {
                    item.Key();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                if (item.Value != null)
                    item.Value(new RunWorkerCompletedEventArgs(null, error, false));
            }
        }
    }
}
