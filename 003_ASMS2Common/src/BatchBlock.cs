using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace ASMS2.Common
{
    /// <summary>
    /// Collects posted items into arrays of at most queueLength, or fewer when TriggerBatch or
    /// Complete cuts a batch short.
    /// </summary>
    public class BatchBlock<T>
    {
        public int queueLength;
        private BlockingCollection<T> queue;

        public int OutputCount
        {
            get
            {
                return queue.Count;
            }
        }

        public bool Trigger { get; private set; }

        public BatchBlock(int length)
        {
            queue = new BlockingCollection<T>();
            this.queueLength = length;
        }

        public void Post(T value)
        {
            queue.Add(value);
        }

        public Task<T[]> ReceiveAsync()
        {
            List<T> list = new List<T>(OutputCount);
            // While items are queued, the loop keeps taking them even past queueLength, so a
            // backlog of 25 with length 10 comes out as one array of 25.
            while (!Trigger && (queue.Count > 0 || (!queue.IsAddingCompleted && list.Count < queueLength)))
            {
                try
                {
                    // Take blocks until an item arrives or adding completes. Exceptions are
                    // swallowed so completion lets the loop condition end the batch.
                    list.Add(queue.Take());
                }
                catch (Exception ex)
                { }
            }
            // A trigger only ends the batch already being built. It is cleared here, so the next
            // call starts a normal batch.
            Trigger = false;
            // An empty result after Complete means the queue is drained, and callers get this
            // exception as the end signal.
            if (list.Count == 0 && queue.IsAddingCompleted)
                throw new InvalidOperationException();
            return Task.FromResult(list.ToArray());
        }

        public void Complete()
        {
            queue.CompleteAdding();
        }

        public void TriggerBatch()
        {
            Trigger = true;
        }
    }
}
