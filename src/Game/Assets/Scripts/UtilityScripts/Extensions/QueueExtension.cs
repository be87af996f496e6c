/*
 * Enqueues each element of a sequence in enumeration order.
 */
using System.Collections.Generic;

public static class QueueExtension {

    public static void Enqueue<T>(this Queue<T> queue, IEnumerable<T> list) {

        foreach(var item in list) {

            queue.Enqueue(item);
        }
    }
}
