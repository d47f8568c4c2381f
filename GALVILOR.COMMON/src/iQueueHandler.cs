using System.Collections.Generic;
using System.Threading;

namespace GALVILOR.COMMON
{
    /// <summary>
    /// A first-in first-out queue shared between producer threads and one worker. Enqueue and Set
    /// raise a signal that releases the next Wait; a signal raised while no worker waits is kept
    /// for the next Wait.
    /// </summary>
    public class iQueueHandler<T>
    {
        private readonly Queue<T> _items = new Queue<T>();
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);

        public int Count
        {
            get
            {
                lock (_items)
                {
                    return _items.Count;
                }
            }
        }

        public void Enqueue(T item)
        {
            lock (_items)
            {
                _items.Enqueue(item);
            }
            _signal.Set();
        }

        /// <summary>
        /// Returns the oldest item, or the default of T when the queue is empty.
        /// </summary>
        public T Dequeue()
        {
            lock (_items)
            {
                return _items.Count > 0 ? _items.Dequeue() : default(T);
            }
        }

        public void Wait()
        {
            _signal.WaitOne();
        }

        public void Set()
        {
            _signal.Set();
        }
    }
}
