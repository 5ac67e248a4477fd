/// <summary>A holder of buffers that can tell how much memory they take.</summary>
internal interface IBufferView
{
    /// <summary>The bytes the held buffers take.</summary>
    long ByteSize { get; }
}
