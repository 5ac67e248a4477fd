/// <summary>
/// Turns an item into the line of source text that stands for it.
/// </summary>
internal delegate string ItemFormatter<T>(T item);
