using System;

/// <summary>The layout interfaces of a sample buffer, answered from its rows, columns and start offset.</summary>
internal abstract partial class SampleBuffer<T>
{
    RenderFlags2 IGridLayout2.Flags => Format;

    ColorMapping IGridLayout2.Mode
    {
        get => ColorMap;
        set => ColorMap = value;
    }

    /// <summary>Number of samples.</summary>
    int IGridLayout2.Size => ColumnCount * RowCount;

    // The callers of the layout (RasterExtensions2.ReadAll, BufferPool.Rent, BufferForwarder) read
    // Top as the number of columns and Width as the number of rows.
    int IBoundedLayout.Top => ColumnCount;
    int IBoundedLayout.Width => RowCount;
    int IBoundedLayout.Height => RowCount;
    bool IBoundedLayout.IsSquare => ColumnCount == RowCount;
    bool IBoundedLayout.IsEmpty => ColumnCount == 0 || RowCount == 0;

    /// <summary>Index of the first sample in the storage (non-zero for a view).</summary>
    int IBoundedLayout.Left => StartOffset;
}
