using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Common.Helper
{
    /// <summary>
    /// A queue worked by its own threads: each item enqueued is handed, in order, to OnDequeue,
    /// and a thread waits SetWaitNext milliseconds after each item before taking the next.
    /// </summary>
    public class QueueManager<T>
    {
        private readonly BlockingCollection<T> _queue = new BlockingCollection<T>();
        private int _waitNext;

        /// <param name="name">Name of the threads.</param>
        /// <param name="isBackground">Whether the threads end with the program.</param>
        /// <param name="threads">How many items are handled at once (1 keeps the order).</param>
        public QueueManager(string name, bool isBackground, int threads)
        {
            for (var i = 0; i < threads; i++)
            {
                new Thread(work) { Name = name, IsBackground = isBackground }.Start();
            }
        }

        public event EventHandler<DequeueEventArgs<T>> OnDequeue;

        public void SetWaitNext(int milliseconds)
        {
            _waitNext = milliseconds;
        }

        public void Enqueue(T item)
        {
            _queue.Add(item);
        }

        /// <summary>Drops the items still waiting.</summary>
        public void Clear()
        {
            while (_queue.TryTake(out _))
            {
            }
        }

        private void work()
        {
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                try
                {
                    OnDequeue?.Invoke(this, new DequeueEventArgs<T>(item));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                Thread.Sleep(_waitNext);
            }
        }
    }
}
