// Stand-in for the tool's Utility.Types library, which cannot be had: a queue of tagged sub-queues.
namespace Utility.Types
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class NestedQueue<TTag, TItem>
    {
        private readonly List<KeyValuePair<TTag, Queue<TItem>>> _subQueues = new List<KeyValuePair<TTag, Queue<TItem>>>();

        public event EventHandler<SubQueueBecameEmptyEventArgs<TTag>> SubQueueBecameEmpty;

        public bool IsEmpty => this._subQueues.Count == 0;

        public void EnqueueSingle(TTag tag, TItem item)
        {
            this.EnqueueSubQueue(tag, new[] { item });
        }

        public void EnqueueSubQueue(TTag tag, IEnumerable<TItem> items)
        {
            this._subQueues.Add(new KeyValuePair<TTag, Queue<TItem>>(tag, new Queue<TItem>(items)));
        }

        /// <summary>
        ///     Appends <paramref name="item" /> to the last sub-queue whose tag equals <paramref name="tag" />.
        /// </summary>
        public void EnqueueSingleToExistingSubQueue(TTag tag, TItem item)
        {
            this._subQueues.Last(subQueue => subQueue.Key.Equals(tag)).Value.Enqueue(item);
        }

        public TItem Peek()
        {
            return this._subQueues[0].Value.Peek();
        }

        /// <summary>
        ///     Removes the first item of the first sub-queue; a sub-queue left empty is removed and announced.
        /// </summary>
        public TItem Dequeue()
        {
            KeyValuePair<TTag, Queue<TItem>> subQueue = this._subQueues[0];
            TItem item = subQueue.Value.Dequeue();
            if (subQueue.Value.Count == 0)
            {
                this._subQueues.RemoveAt(0);
                this.SubQueueBecameEmpty?.Invoke(this, new SubQueueBecameEmptyEventArgs<TTag>(subQueue.Key));
            }

            return item;
        }
    }

    public class SubQueueBecameEmptyEventArgs<TTag> : EventArgs
    {
        public SubQueueBecameEmptyEventArgs(TTag subQueueTag)
        {
            this.SubQueueTag = subQueueTag;
        }

        public TTag SubQueueTag { get; }
    }
}
