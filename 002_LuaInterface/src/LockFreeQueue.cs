/*
 * Fixed-size ring buffer. head and tail only grow, each maps to a slot modulo capacity, and their
 * difference is the item count. Enqueue waits in 1 ms sleeps while the buffer is full, and Dequeue
 * and Head return default(T) when it is empty.
 */
using UnityEngine;
using System.Threading;

public class LockFreeQueue<T>
{
    public int head = 0;
    public int tail = 0;
    public T[] items = null;
    private int capacity = 0;

    public LockFreeQueue() :this(64)
    {
    }

    public LockFreeQueue(int count)
    {
        items = new T[count];
        tail = head = 0;
        capacity = count;
    }

    public int Count
    {
        get { return tail - head; }
    }

    public bool IsEmpty()
    {
        return (head == tail);
    }
    public void Clear()
    {
        head = tail = 0;
    }
    public bool IsFull()
    {
        return (tail - head >= capacity);
    }

    public void Enqueue(T item)
    {
        while (IsFull())
        {
            Thread.Sleep(1);
        }

        // The slot is the running index wrapped around, so with capacity 64 a tail of 70 writes
        // slot 6.
        int index = tail % capacity;
        items[index] = item;
        tail++;
    }

    public T Dequeue()
    {
        if (IsEmpty())
        {
            return default(T);
        }

        int index = head % capacity;
        T item = items[index];
        head++;
        return item;
    }

    public T Head()
    {
        if (IsEmpty())
        {
            return default(T);
        }

        int index = head % capacity;
        T item = items[index];
        return item;
    }
}
