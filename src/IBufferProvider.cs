/// <summary>
/// Gives access to the buffer that holds an object's contents.
/// </summary>
internal interface IBufferProvider<T>
{
    T Buffer { get; }
}
