/*
 * Lazily dequeues up to count items, stopping early when the queue runs empty, and a count of zero
 * or less yields nothing. Items are removed only as the sequence is enumerated.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ManicTime.Client.Win.Migrator.Infrastructure
{
    public static class QueueExtensions
    {
        public static IEnumerable<T> DequeueRange<T>(this Queue<T> queue, int count)
        {
            for(int i = 0; queue.Count > 0 && i < count; ++i)
                yield return queue.Dequeue();
        }

        public static IEnumerable<T> DequeueRange<T>(this ConcurrentQueue<T> queue, int count)
        {
            for (int i = 0; i < count; ++i)
            {
                // TryDequeue takes and tests in one step, so a concurrent consumer emptying the
                // queue ends the sequence instead of throwing.
                if (!queue.TryDequeue(out var result)) yield break;
                yield return result;
            }
        }
    }
}
