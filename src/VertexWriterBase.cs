/// <summary>
/// Base class for writers that emit interleaved vertices into a byte buffer.
/// </summary>
internal abstract class VertexWriterBase : IVertexWriter, IVisitable, IBoundsProvider
{
    protected ByteBuffer Writer;

    private int padding;
    private int startPosition;
    private int stride;
    private IGridBuffer grid;

    public abstract VertexLayout Bounds { get; }

    protected abstract void WriteVertex(int index);

    /// <summary>
    /// Must be called before writing; it records where this batch starts and the stride of one
    /// vertex.
    /// </summary>
    public virtual void Begin(ByteBuffer buffer, IGridBuffer gridBuffer = null)
    {
        Writer = buffer;
        grid = gridBuffer;
        startPosition = buffer.Position;
        stride = Bounds.Stride;
        // Padding is the extra bytes per vertex beyond the attribute data; stride 24 with size 20
        // gives 4.
        padding = stride - Bounds.Size;
    }

    /// <summary>
    /// Clears the buffer references and layout numbers, so another Begin is needed before writing
    /// again.
    /// </summary>
    public virtual void End()
    {
        Writer = null;
        grid = null;
        startPosition = stride = padding = 0;
    }

    [Hook]
    public virtual void Visit(Mesh mesh)
    {
    }

    /// <summary>
    /// Prepares writing of the vertices in the range [first..end).
    /// </summary>
    public void WriteRange(int first, int end)
    {
        if (grid == null)
        {
            // Without a grid, the writer jumps to the vertex's slot: startPosition 16, stride 24
            // and first 3 give position 88.
            Writer.Position = startPosition + stride * first;
            return;
        }
        // With a grid, the range is cleared there instead, and the writer's position is not moved.
        grid.Clear(first, end - first);
    }

    /// <summary>
    /// Writes count vertices starting at first; if indices are given, they
    /// are read from there and written in contiguous runs.
    /// </summary>
    public void WriteVertices(int first, int count, int[] indices = null)
    {
        try
        {
            if (indices == null)
            {
                WriteRange(first, first + count);
                while (count-- > 0)
                {
                    WriteVertex(first++);
                    WritePadding();
                }
            }
            else
            {
                // Consecutive indices are merged into runs [runStart, runEnd) so that each run
                // needs only one WriteRange. For example, indices 4, 5, 6, 9 become the runs [4,7)
                // and [9,10). A repeated index starts a new run and is written again.
                int runStart = 0;
                int runEnd = 0;
                while (count-- > 0)
                {
                    int index = indices[first++];
                    if (index == runEnd)
                    {
                        runEnd++;
                    }
                    else
                    {
                        if (runStart < runEnd)
                        {
                            WriteRange(runStart, runEnd);
                            do
                            {
                                WriteVertex(runStart++);
                                WritePadding();
                            } while (runStart < runEnd);
                        }
                        // Starts a new one-vertex run at the index that broke the old run.
                        runEnd = (runStart = index) + 1;
                    }
                }
                // Flushes the last open run, which the loop leaves unwritten.
                if (runStart < runEnd)
                {
                    WriteRange(runStart, runEnd);
                    do
                    {
                        WriteVertex(runStart++);
                        WritePadding();
                    } while (runStart < runEnd);
                }
            }
        }
        catch (ArchiveIoException e)
        {
            // Only ArchiveIoException is caught and reported; other exceptions propagate to the
            // caller.
            TinmanException.ReportImpossible("VertexFormatBase.WriteVertices", e);
        }
    }

    private void WritePadding()
    {
        // Fills padding with all-ones bytes, eight at a time and then four at a time, so 12 bytes
        // become one long and one int.
        int remaining = padding;
        for (; remaining >= 8; remaining -= 8)
        {
            Writer.PutLong(-1L);
        }
        for (; remaining >= 4; remaining -= 4)
        {
            Writer.PutInt32(-1);
        }
    }
}
