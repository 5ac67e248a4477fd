abstract partial class FileBase
{
    /// <summary>The file as a handle of its own (see <see cref="AsFile"/>).</summary>
    public FileHandle AcquireFile() => AsFile();

    /// <summary>A buffered stream over the file (see <see cref="AcquireBuffered"/>).</summary>
    public BinaryStream GetBufferedStream(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
}
