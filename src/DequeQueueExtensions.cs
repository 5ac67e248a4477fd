/// <summary>
/// The queue and stack steps the stream, path and storage code takes on deques: a queue enqueues
/// at the last end and dequeues at the first; a stack pushes and pops at the last end.
/// </summary>
internal static class DequeQueueExtensions
{
    public static void Enqueue<T>(this IDeque<T> deque, T item) => deque.PushLast(item);

    /// <summary>
    /// Removes and returns the oldest queued item.
    /// </summary>
    public static T TakeOldest<T>(this IDeque<T> deque) => deque.PopFirst();

    public static T Dequeue<T>(this IDeque<T> deque) => deque.PopFirst();

    public static void Push<T>(this IDeque<T> deque, T item) => deque.PushLast(item);

    public static T Pop<T>(this IDeque<T> deque) => deque.PopLast();

    public static void PushBack<T>(this IDeque<T> deque, T item) => deque.PushLast(item);

    public static T PopBack<T>(this IDeque<T> deque) => deque.PopLast();
}
