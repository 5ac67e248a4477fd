abstract partial class FileBase
{
    /// <summary>The file as a handle of its own (see <see cref="AsFile"/>).</summary>
    public FileHandle __na563f54185f098a16a76fcc3() => AsFile();

    /// <summary>A buffered stream over the file (see <see cref="AcquireBuffered"/>).</summary>
    public BinaryStream __n70bd7baafbde7e3934dead33(int capacity, bool shareable) => AcquireBuffered(capacity, shareable);
}
