using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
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
        private CancellationTokenSource triggerSource = new CancellationTokenSource();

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
            // The loop takes items until queueLength is reached, so a backlog of 25 with
            // length 10 comes out over several calls.
            while (!Trigger && list.Count < queueLength && (queue.Count > 0 || !queue.IsAddingCompleted))
            {
                try
                {
                    // Take blocks until an item arrives, adding completes or a trigger fires. Exceptions are
                    // swallowed so completion or a trigger lets the loop condition end the batch.
                    list.Add(queue.Take(triggerSource.Token));
                }
                catch (Exception ex)
                { }
            }
            // A trigger only ends the batch already being built. It is cleared here, so the next
            // call starts a normal batch.
            Trigger = false;
            if (triggerSource.IsCancellationRequested)
                triggerSource = new CancellationTokenSource();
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
            triggerSource.Cancel();
        }
    }
}
