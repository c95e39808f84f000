/*
 * Runs at most a fixed number of worker threads, one per slot in workerThreads. Callers enqueue
 * pairs of an argument and a ParameterizedThreadStart delegate. A management thread, started in
 * the constructor, loops roughly every millisecond. On each pass it frees slots whose thread has
 * ended, then starts a new thread for queued items in free slots, passing the pair's key as the
 * argument. Dispose stops that loop and waits for it, but workers already started keep running.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Syvetix.GSUtils;

namespace GOSyncUtils
{
    public class GOThreadPool : IDisposable
    {
        int totalThreadCount;
        int availableThreadCount;
        Queue<KeyValuePair<Object, Delegate>> queuedWork;
        Thread queuedManagementThread;
        Thread[] workerThreads;
        /// <summary>
        /// Because this lock is static, every pool instance shares it and serializes on it.
        /// </summary>
        private static readonly object _lock = new object(); // for locking
        private bool _disposed;
        /// <summary>
        /// The management loop reads this flag, and only Dispose clears it.
        /// </summary>
        private bool _looping = true;

        public GOThreadPool(int totalThreadCount)
        {
            this.totalThreadCount = totalThreadCount;
            // A null slot marks a free worker position.
            workerThreads = new Thread[totalThreadCount];
            for (int index = 0; index < totalThreadCount; index++)
            {
                workerThreads[index] = null;
            }
            availableThreadCount = totalThreadCount;
            queuedWork = new Queue<KeyValuePair<Object, Delegate>>();
            // The new thread is a foreground thread, so the process keeps running until Dispose
            // stops the loop.
            queuedManagementThread = new Thread(ManageThreadQueue);
            queuedManagementThread.Start();
        }

        ~GOThreadPool()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only QueueWorkItem takes the queue lock alone, so the _lock-then-queue order in
        /// CheckForWork cannot deadlock. The delegate must be a ParameterizedThreadStart. Otherwise
        /// the cast in CheckForWork yields null, the Thread constructor throws, and the dequeued
        /// item is logged and dropped.
        /// </summary>
        public void QueueWorkItem(KeyValuePair<Object, Delegate> kvp)
        {
            lock (queuedWork)
            {
                queuedWork.Enqueue(kvp);
            }
        }

        /// <summary>
        /// This is read without a lock, so the count may be stale by the time the caller uses it.
        /// </summary>
        public int GetAvailableThreadCount()
        {
            return availableThreadCount;
        }

        public bool HasMoreWork()
        {
            bool threadsWorking;
            bool queuedWorkRemaining;

            // Holding _lock keeps this check from landing between a dequeue in CheckForWork and
            // the start of its thread.
            lock (_lock)
            {
                threadsWorking = false;
                foreach (var thread in workerThreads)
                {

                    if (thread != null)
                    {
                        // A worker counts while it is alive, also when it sleeps or waits.
                        if (thread.IsAlive)
                        {
                            threadsWorking = true;
                        }
                    }
                }

                queuedWorkRemaining = queuedWork.Count != 0;

                return threadsWorking || queuedWorkRemaining;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {

            if (!_disposed)
            {
                if (disposing)
                {
                    _looping = false;
                    // Join returns once the current loop pass finishes.
                    queuedManagementThread.Join();
                }

                _disposed = true;
            }
        }

        private void ManageThreadQueue()
        {
            // Finished slots are freed before the work check, so the same pass can reuse them.
            while (_looping)
            {
                CheckForFinishedThreads();
                CheckForWork();
                Thread.Sleep(1);
            }
        }

        private void CheckForWork()
        {
            lock (_lock)
            {
                if (queuedWork.Count > 0 && availableThreadCount > 0)
                {
                    for (int index = 0; index < workerThreads.Length; index++)
                    {
                        if (workerThreads[index] == null)
                        {
                            lock (queuedWork)
                            {
                                // The scan stops as soon as the queue drains, leaving any
                                // remaining slots free.
                                if (queuedWork.Count == 0)
                                {
                                    break;
                                }
                                try
                                {
                                    KeyValuePair<Object, Delegate> kvp = queuedWork.Dequeue();
                                    workerThreads[index] = new Thread(kvp.Value as ParameterizedThreadStart);
                                    // Suppose Start then throws. The slot still holds an unstarted
                                    // thread, whose IsAlive is false. CheckForFinishedThreads then
                                    // nulls the slot and restores this count.
                                    availableThreadCount--;
                                    workerThreads[index].Start(kvp.Key);
                                }
                                catch (Exception)
                                {
                                    MultiLogger.WriteToLog("ABRIDGED_LOG", String.Format("Exception while trying to start a queued thread. "
                                        + "  The queuedWork count is {0}", queuedWork.Count));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With 3 slots and availableThreadCount 1, suppose one slot's thread has ended. That slot
        /// becomes null and the count rises to 2.
        /// </summary>
        private void CheckForFinishedThreads()
        {
            int index;
            lock (_lock)
            {
                for (index = 0; index < totalThreadCount; index++)
                {
                    if (workerThreads[index] != null)
                    {
                        if (!workerThreads[index].IsAlive)
                        {
                            workerThreads[index] = null;
                            availableThreadCount++;
                        }
                    }
                }
            }
        }
    }
}
