using System.Collections.Generic;

/// <summary>
/// A queue that holds each value once: enqueuing a value that is already waiting does nothing.
/// </summary>
public class UniqueQueue<T>
{
    private readonly Queue<T> queue;
    private readonly HashSet<T> queued;

    public UniqueQueue(int capacity)
    {
        queue = new Queue<T>(capacity);
        queued = new HashSet<T>();
    }

    public int Count
    {
        get { return queue.Count; }
    }

    public void Enqueue(T value)
    {
        // HashSet.Add returns false for a value that is already waiting, so the value is not
        // queued again.
        if (queued.Add(value))
        {
            queue.Enqueue(value);
        }
    }

    public T Dequeue()
    {
        var value = queue.Dequeue();
        // Once dequeued, the value can be enqueued again. Dequeue on an empty queue throws.
        queued.Remove(value);
        return value;
    }
}
