using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works like a regular array but allows looping the values as it doesn't error with wrapping
/// </summary>
[System.Serializable]
public class RingBuffer<T> : IEnumerable<T>
{
    [SerializeField]
    private List<T> data;
    [SerializeField]
    private T defaultValue;

    public RingBuffer(int count, T defaultValue)
    {
        data = Memory.New<List<T>>();
        this.defaultValue = defaultValue;
        // Setting Count fills the buffer with defaultValue, so every slot is readable straight
        // away.
        Count = count;
    }

    public RingBuffer(int count) : this(count, default(T))
    {

    }

    public int Count
    {
        get { return data.Count; }
        set
        {
            int newSize = value;
            int currentSize = data.Count;

            if (newSize > currentSize)
            {
                // Reserving the capacity once avoids repeated regrowth while the loop fills the
                // slots.
                data.Capacity = newSize;
                // It's bigger, so we need to insert new values.
                for (int i = currentSize; i < newSize; ++i)
                {
                    data.Add(defaultValue);
                }
            }
            else if (newSize < currentSize)
            {
                // It's smaller, so we need to remove values.
                int amountToRemove = currentSize - newSize;
                // Removal is taken from the end, so the first newSize values are kept.
                data.RemoveRange(currentSize - amountToRemove, amountToRemove);
                // Releases the memory left over after shrinking.
                data.TrimExcess();
            }
        }
    }

    public T this[int index]
    {
        get { return data[GetActualIndex(index)]; }
        set { data[GetActualIndex(index)] = value; }
    }

    private int GetActualIndex(int index)
    {
        // Every access is wrapped against the current Count, so indices outside 0..Count-1 loop
        // back into the buffer.
        return MathfExt.Repeat(index, Count);
    }

    public IEnumerator<T> GetEnumerator()
    {
        // Enumeration runs in storage order from slot 0, with no wrapping.
        return data.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public T[] ToArray()
    {
        return data.ToArray();
    }
}
