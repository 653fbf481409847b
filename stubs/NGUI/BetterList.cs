// Stand-in for NGUI's BetterList<T>: a growable list with a public buffer and size.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
    public T[] buffer;
    public int size = 0;

    public BetterList()
    {
    }

    public BetterList(int capacity)
    {
        buffer = new T[capacity];
    }

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            T[] grown = new T[buffer == null ? 32 : Math.Max(buffer.Length << 1, 32)];
            if (buffer != null && size > 0)
            {
                Array.Copy(buffer, grown, size);
            }
            buffer = grown;
        }
        buffer[size++] = item;
    }

    public bool Contains(T item)
    {
        if (buffer == null)
        {
            return false;
        }
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < size; ++i)
        {
            if (comparer.Equals(buffer[i], item))
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveAt(int index)
    {
        if (buffer == null || index < 0 || index >= size)
        {
            return;
        }
        --size;
        Array.Copy(buffer, index + 1, buffer, index, size - index);
        buffer[size] = default(T);
    }

    // Keeps the buffer, as NGUI does, so the memory is reused.
    public void Clear()
    {
        if (buffer != null)
        {
            // Unlike NGUI, whose Clear only sets size to zero, this stub also resets the used
            // slots to their default.
            Array.Clear(buffer, 0, size);
        }
        size = 0;
    }
}
