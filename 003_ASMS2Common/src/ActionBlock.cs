/*
 * Runs one action on each posted item, in posting order, on a single long-running background task
 * that a blocking queue feeds. Post adds items from any thread, Count gives the items not yet
 * taken, and Complete lets the worker drain the backlog and then end.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace ASMS2.Common
{
    public class ActionBlock<T>
    {
        public Action<T> runner = null;

        private readonly BlockingCollection<T> queue;

        public int Count 
        {
            get { 
                return queue.Count;
            }
        }

        public ActionBlock(Action<T> action)
        {
            queue = new BlockingCollection<T>();
            // The action is set before the worker starts so the first item never finds it unset;
            // the field is read again for every item.
            this.runner = action;
            Task.Factory.StartNew(ProcessAll, TaskCreationOptions.LongRunning);             
        }

        private void ProcessAll()
        {            
            // The consuming enumeration drains every queued item and ends once
            // CompleteAdding has been called and the queue is empty.
            foreach (T item in queue.GetConsumingEnumerable())
                this.runner(item);
        }

        public void Post(T value)
        {
            queue.Add(value);
        }

        public void Complete()
        {
            queue.CompleteAdding();
        }
    }
}
