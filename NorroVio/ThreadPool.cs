using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace NorroVio
{
    /// <summary>
    /// A fixed number of worker threads that run queued work items in order. The queue's SyncRoot
    /// guards the queue and each worker's CurrentWorkItem, so an item is always either queued or
    /// current while it is pending.
    /// </summary>
    public class ThreadPool
    {
        public class WorkItem
        {
            public WaitCallback Callback;
            public object Param;

            public WorkItem(WaitCallback pCallback, object pParam)
            {
                Callback = pCallback;
                Param = pParam;
            }
        }

        public class WorkerThread
        {
            public Thread Thread;
            public WorkItem CurrentWorkItem;
        }

        protected Queue<WorkItem> WorkQueue = new Queue<WorkItem>();
        protected List<WorkerThread> WorkerThreads = new List<WorkerThread>();
        private bool _bStopped = false;

        private object SyncRoot
        {
            get { return ((ICollection)WorkQueue).SyncRoot; }
        }

        /// <summary>
        /// When pPoolSize is zero or less, no worker is created and queued items never run.
        /// </summary>
        public ThreadPool(int pPoolSize)
        {
            for (int i = 0; i < pPoolSize; i++)
            {
                // The worker is declared inside the loop so that each lambda captures its own
                // worker.
                WorkerThread theWorker = new WorkerThread();
                theWorker.Thread = new Thread(() => Work(theWorker));
                theWorker.Thread.IsBackground = true;
                WorkerThreads.Add(theWorker);
                theWorker.Thread.Start();
            }
        }

        public void QueueWorkItem(WaitCallback pCallback, object pParam)
        {
            lock (SyncRoot)
            {
                // After StopAllThreads, new items are dropped without any error.
                if (!_bStopped)
                {
                    WorkQueue.Enqueue(new WorkItem(pCallback, pParam));
                    // One new item needs only one worker, so a single Pulse is enough.
                    Monitor.Pulse(SyncRoot);
                }
            }
        }

        public void ClearWorkQueue()
        {
            lock (SyncRoot)
            {
                WorkQueue.Clear();
            }
        }

        /// <summary>
        /// Lets each worker finish its current item (10 seconds at most, then it is aborted); no
        /// item starts after this.
        /// </summary>
        public void StopAllThreads()
        {
            lock (SyncRoot)
            {
                _bStopped = true;
                // PulseAll is used instead of Pulse so that every waiting worker wakes, sees the
                // flag and returns.
                Monitor.PulseAll(SyncRoot);
            }
            // The joins happen outside the lock because a finishing worker takes the lock in its
            // finally block. The timeouts add up one worker at a time, so 4 stuck workers can take
            // up to 40 seconds.
            foreach (WorkerThread theWorker in WorkerThreads)
            {
                if (!theWorker.Thread.Join(10000))
                {
                    theWorker.Thread.Abort();
                }
            }
        }

        private void Work(WorkerThread pWorker)
        {
            while (true)
            {
                WorkItem theWorkItem;
                lock (SyncRoot)
                {
                    // This is a loop rather than an if because another worker may dequeue the item
                    // before this one gets the lock back.
                    while (!_bStopped && 0 == WorkQueue.Count)
                    {
                        Monitor.Wait(SyncRoot);
                    }
                    if (_bStopped)
                    {
                        return;
                    }
                    theWorkItem = pWorker.CurrentWorkItem = WorkQueue.Dequeue();
                }

                try
                {
                    theWorkItem.Callback(theWorkItem.Param);
                }
                catch (ThreadAbortException)
                {
                    // This catch is separate so that an abort from StopAllThreads is rethrown
                    // without being logged as a failed item.
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Write("ThreadPool work item failed: {0}", ex.ToString());
                }
                finally
                {
                    lock (SyncRoot)
                    {
                        pWorker.CurrentWorkItem = null;
                    }
                }
            }
        }
    }
}
