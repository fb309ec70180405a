using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace ASMS2.Common
{
    /// <summary>
    /// A single long-running task takes queued items one at a time and passes each to runner, so
    /// items are handled in posting order and never in parallel.
    /// </summary>
    public class ActionBlock<T>
    {
        public Action<T> runner = null;

        private readonly BlockingCollection<T> queue;

        private bool complete = false;

        public int Count 
        {
            get { 
                return queue.Count;
            }
        }

        public ActionBlock(Action<T> action)
        {
            queue = new BlockingCollection<T>();
            this.runner = action;
            Task.Factory.StartNew(ProcessAll, TaskCreationOptions.LongRunning);             
        }

        private void ProcessAll()
        {            
            // The flag is checked only after an item returns, so a waiting Take sees
            // CompleteAdding instead and throws on the worker task, which ends the loop.
            while(!complete)
                this.runner(queue.Take());
        }

        public void Post(T value)
        {
            queue.Add(value);
        }

        public void Complete()
        {
            complete = true;
            queue.CompleteAdding();
        }
    }
}
