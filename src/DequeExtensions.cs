/// <summary>
/// The stack steps callers take on deques and sequences: a deque used as a stack pushes, peeks and
/// pops at its last end.
/// </summary>
internal static class DequeExtensions
{
    /// <summary>
    /// Pushes item on top of the stack.
    /// </summary>
    public static void __nda994ae702706699db344975<T>(this IDeque<T> deque, T item) => deque.PushLast(item);

    /// <summary>
    /// The item on top of the stack, left in place.
    /// </summary>
    public static T __nd50d2feda83fe20b09b1fd1f<T>(this IDeque<T> deque) => deque.PeekLast();

    /// <summary>
    /// Removes and returns the item on top of the stack.
    /// </summary>
    public static T __n3eed82450cf60153ca904fd6<T>(this IDeque<T> deque) => deque.PopLast();

    /// <summary>
    /// The items as a new array.
    /// </summary>
    public static T[] __n42825cb2f8ce69d3fd913986<T>(this ISequence<T> sequence) => sequence.ToArray();
}
