/// <summary>
/// The stack steps callers take on deques and sequences: a deque used as a stack pushes, peeks and
/// pops at its last end.
/// </summary>
internal static class DequeExtensions
{
    /// <summary>
    /// Pushes item on top of the stack.
    /// </summary>
    public static void StackPush<T>(this IDeque<T> deque, T item) => deque.PushLast(item);

    /// <summary>
    /// The item on top of the stack, left in place.
    /// </summary>
    public static T StackPeek<T>(this IDeque<T> deque) => deque.PeekLast();

    /// <summary>
    /// Removes and returns the item on top of the stack.
    /// </summary>
    public static T StackPop<T>(this IDeque<T> deque) => deque.PopLast();

    /// <summary>
    /// The items as a new array.
    /// </summary>
    public static T[] __n42825cb2f8ce69d3fd913986<T>(this ISequence<T> sequence) => sequence.ToArray();
}
