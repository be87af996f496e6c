/*
 * Shifts a queued node's priority by a delta instead of setting it outright.
 */
using Priority_Queue;

public static class PriorityQueueExtension {
    public static void AddPriority<T>(this FastPriorityQueue<T> prioQueue, T item, float deltaPriority) where T : FastPriorityQueueNode {
        prioQueue.UpdatePriority(item, item.Priority + deltaPriority);
    }
}
