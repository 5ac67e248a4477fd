/// <summary>
/// Fixed-capacity ring buffer of integers.
/// </summary>
internal sealed class RingBuffer :
    IAllocator,
    IBufferView
{
    internal readonly int capacity;
    private readonly int[] buffer;
    private int available, readIndex, pendingRead;
    internal int free;
    private int writeIndex, pendingWrite;



    /// <summary>
    /// Gets the capacity of the underlying queue, in elements.
    /// </summary>
    public int Capacity => capacity;



    /// <summary>
    /// Gets the capacity of the underlying queue, in bytes.
    /// </summary>
    public long ByteSize => capacity * sizeof(int);

    /// <summary>
    /// Gets the number of elements available for reading.
    /// </summary>
    public int Available => available;



    /// <summary>
    /// Gets the number of free elements available for writing.
    /// </summary>
    public int Free => free;



    /// <summary>
    /// Reads without bounds checks; the caller must make sure Available is greater than zero.
    /// Available and Free only change on CommitRead.
    /// </summary>
    public int Read()
    {
        int result = buffer[readIndex++];
        if (readIndex == capacity) { readIndex = 0; }
        pendingRead++;
        return result;
    }

    /// <summary>
    /// Called just after <see cref="Read"/> was invoked.
    /// </summary>
    public void CommitRead()
    {
        // All reads since the last commit are released in one batch, so a reader can consume
        // several slots before making room for writers.
        available -= pendingRead;
        free += pendingRead;
        pendingRead = 0;
    }

    /// <summary>
    /// Writes without checking Free; the caller must not write more than Free between commits, or
    /// unread data is overwritten.
    /// </summary>
    public void Write(int value)
    {
        buffer[writeIndex++] = value;
        if (writeIndex == capacity) { writeIndex = 0; }
        pendingWrite++;
    }

    public void CommitWrite()
    {
        // Pending writes become visible to the reader only here.
        free -= pendingWrite;
        available += pendingWrite;
        pendingWrite = 0;
    }
}
