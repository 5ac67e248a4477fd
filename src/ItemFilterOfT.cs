/// <summary>
/// True for an item that is to be left out of a list; exclude is the item the list is written for.
/// </summary>
internal delegate bool ItemFilter<T>(T item, T exclude);
