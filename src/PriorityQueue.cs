/*
 * Keeps values in buckets keyed by integer priority, lowest key first; Enqueue appends to a key's
 * bucket or starts a one-item bucket, and Dequeue takes the earliest-added value from the
 * lowest-key bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;

public static class PriorityQueue
{
    [Serializable]
    public class BucketQueue<T>
    {
        internal SortedList<int, List<T>> Queue;

        internal int count;

        public BucketQueue()
        {
            Queue = new SortedList<int, List<T>>();
        }

        public void Enqueue(int key, T value)
        {
            count++;
            if (Queue.TryGetValue(key, out var list))
            {
                list.Add(value);
                return;
            }
            Queue.Add(
                key,
                new List<T>(FSharpList<T>.Cons(value, FSharpList<T>.Empty))
            );
        }

        public T Dequeue()
        {
            // The queue must not be empty here, because First throws InvalidOperationException
            // when there is no bucket.
            var first = Queue.First();
            var entry = first.Value.First();
            // Dropping a bucket once its last value is taken keeps an empty bucket from staying at
            // the lowest key.
            if (first.Value.Count <= 1)
            {
                Queue.Remove(first.Key);
            }
            else
            {
                first.Value.RemoveAt(0);
            }
            return entry;
        }
    }
}
