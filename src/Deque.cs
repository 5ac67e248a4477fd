using System;
using System.Collections.Generic;

/// <summary>
/// Double-ended queue on a circular array. Index 0 is the first (front) item. Push/Pop/Peek work on
/// the last item, so the deque also serves as a stack.
/// </summary>
internal sealed class Deque<T> : ReadOnlyIndexedListBase<T>, IDeque<T>
{
    private T[] items;
    private int head;
    private int count;

    public Deque(Equality<T> equality, int capacity) : base(equality)
    {
        items = new T[Math.Max(capacity, 1)];
    }

    public Deque(int capacity) : this(null, capacity)
    {
    }

    public Deque() : this(null, 12)
    {
    }

    public override int Count => count;

    public bool IsEmpty => count == 0;

    public T this[int index]
    {
        get => GetAt(index);
        set => SetAt(index, value);
    }

    public override T GetAt(int index)
    {
        if ((uint)index >= (uint)count)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        return items[(head + index) % items.Length];
    }

    public void SetAt(int index, T item)
    {
        if ((uint)index >= (uint)count)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        items[(head + index) % items.Length] = item;
    }

    public override int IndexOf(T item)
    {
        for (int i = 0; i < count; i++)
        {
            if (ItemEquals(items[(head + i) % items.Length], item))
            {
                return i;
            }
        }
        return -1;
    }

    private void Grow()
    {
        var larger = new T[items.Length * 2];
        for (int i = 0; i < count; i++)
        {
            larger[i] = items[(head + i) % items.Length];
        }
        items = larger;
        head = 0;
    }

    public void PushLast(T item)
    {
        if (count == items.Length)
        {
            Grow();
        }
        items[(head + count) % items.Length] = item;
        count++;
    }

    public void PushFirst(T item)
    {
        if (count == items.Length)
        {
            Grow();
        }
        head = (head + items.Length - 1) % items.Length;
        items[head] = item;
        count++;
    }

    public T PeekFirst()
    {
        if (count == 0)
        {
            throw new InvalidOperationException("Deque is empty.");
        }
        return items[head];
    }

    public T PeekLast()
    {
        if (count == 0)
        {
            throw new InvalidOperationException("Deque is empty.");
        }
        return items[(head + count - 1) % items.Length];
    }

    public T PopFirst()
    {
        T item = PeekFirst();
        items[head] = default(T);
        head = (head + 1) % items.Length;
        count--;
        return item;
    }

    public T PopLast()
    {
        T item = PeekLast();
        items[(head + count - 1) % items.Length] = default(T);
        count--;
        return item;
    }

    public bool Add(T item)
    {
        PushLast(item);
        return true;
    }

    public void Clear()
    {
        Array.Clear(items, 0, items.Length);
        head = 0;
        count = 0;
    }

    public void AddLast(T item) => PushLast(item);
    public void AddFirst(T item) => PushFirst(item);
    public void PushBack(T item) => PushLast(item);
    public void PushFront(T item) => PushFirst(item);
    public void Push(T item) => PushLast(item);
    public T Pop() => PopLast();
    public T Peek() => PeekLast();
    public T PeekFront() => PeekFirst();
    public T PeekBack() => PeekLast();
    public T PopFront() => PopFirst();
    public T PopBack() => PopLast();
    public T RemoveFirst() => PopFirst();
    public T RemoveLast() => PopLast();
    public void Enqueue(T item) => PushLast(item);
    public T Dequeue() => PopFirst();

    public override IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < count; i++)
        {
            yield return items[(head + i) % items.Length];
        }
    }
}
