/// <summary>
/// The list-style names under which callers queue and take items at either end of an IDeque.
/// </summary>
internal static class IDequeExtensions
{
    public static void AddLast<T>(this IDeque<T> deque, T item) => deque.PushLast(item);

    public static void AddFirst<T>(this IDeque<T> deque, T item) => deque.PushFirst(item);

    public static T RemoveFirst<T>(this IDeque<T> deque) => deque.PopFirst();

    public static T RemoveLast<T>(this IDeque<T> deque) => deque.PopLast();
}
