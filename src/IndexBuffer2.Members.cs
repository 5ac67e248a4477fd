internal sealed partial class IndexBuffer2
{
    /// <summary>An empty buffer whose index array, which Triangulator3.Begin writes into, holds capacity indices.</summary>
    public IndexBuffer2(int capacity = 65536)
    {
        data = new int[capacity];
    }

    /// <summary>The triangle mode of the generated indices (Owner).</summary>
    public Quality Quality
    {
        get { return owner; }
        set { owner = value; }
    }

    /// <summary>Whether the index data is kept for reuse, as set by Init.</summary>
    public bool Mode => preserve;

    /// <summary>The number of indices generated (Size).</summary>
    public int IndexCount => size;

    /// <summary>The winding flag that IsFull reports.</summary>
    public bool GridDirty
    {
        get { return full; }
        set { full = value; }
    }
}
