/*
 * A first-in first-out queue that skips items already waiting in it: a HashSet records queued
 * items, and dequeuing removes an item so it can be queued again.
 */
using System.Collections.Generic;

public class UniqueQueue<T>
{
    readonly Queue<T> queue = new Queue<T>();
    HashSet<T> alreadyAdded = new HashSet<T>();

    public virtual void Enqueue(T item)
    {
        if (this.alreadyAdded.Add(item))
        this.queue.Enqueue(item);
    }

    public int Count { get { return this.queue.Count; } }

    public virtual T Dequeue()
    {
        T result = this.queue.Dequeue();
        if (result != null)
            this.alreadyAdded.Remove(result);
        return result;
    }
}
