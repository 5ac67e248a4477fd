using System;

internal sealed partial class PixelPyramidDataset
{
    // The tile index stores TileIndexEntry records keyed by the packed patch key.
    int IEntrySerializer<long, TileIndexEntry>.Compare(long key, TileIndexEntry entry) => CompareKey(key, entry);

    long IEntrySerializer<long, TileIndexEntry>.GetKey(TileIndexEntry entry) => __n5989eab3da2adea1147e80bd(entry);

    TileIndexEntry IKeyComparer<TileIndexEntry>.Read(BinaryStream stream) => __neff8cf1c8c7be4f5905ec17b(stream);

    void IKeyComparer<TileIndexEntry>.Write(BinaryStream stream, TileIndexEntry entry) => WriteEntry(stream, entry);

    /// <summary>
    /// Creates a new, empty dataset in the file: writes the 64-byte header that the one-argument
    /// Open reads (revision 0, a new id, no geo-reference or metadata), then block storage and an
    /// empty tile index.
    /// </summary>
    [Configure]
    internal static PixelPyramidDataset Open([Borrowed] CachedStream file, int size, int tileSize, int padding, SwitchState layout, Fit flags, RenderFlags2 options)
    {
        int headerFlags = layout == SwitchState.Cube ? 1 : 0;
        if ((flags & Fit.EagerValidate) != 0)
            headerFlags |= 2;
        if ((flags & Fit.KeepData) != 0)
            headerFlags |= 4;
        if ((options & RenderFlags2.Saturations) == 0)
            headerFlags |= 8;
        if ((options & RenderFlags2.Color) == 0)
            headerFlags |= 16;
        if ((options & RenderFlags2.AlphaAvailable) == 0)
            headerFlags |= 32;

        Guid128 id = Guid128.NewGuid();
        sbyte[] idBytes = new sbyte[16];
        for (int i = 0; i < 8; i++)
        {
            idBytes[i] = (sbyte)(id.High >> (56 - 8 * i));
            idBytes[8 + i] = (sbyte)(id.Low >> (56 - 8 * i));
        }

        BinaryStream stream = file.GetBufferedStream(64, false);
        try
        {
            stream.Endianness = ByteOrder.LSB;
            stream.WriteInt64(727905342106194057L);
            stream.WriteInt16(1);
            stream.WriteByte((sbyte)MathUtil.Log2(size));
            stream.WriteByte((sbyte)MathUtil.Log2(tileSize));
            stream.WriteInt16((short)headerFlags);
            stream.WriteInt32(0);
            stream.WriteSBytes(idBytes, 0, 16);
            // Tile index root (34), geo-reference (42) and metadata (50) addresses, all absent.
            stream.WriteInt64(-1L);
            stream.WriteInt64(-1L);
            stream.WriteInt64(-1L);
            stream.WriteInt16((short)padding);
            stream.WriteInt32(0);
            stream.Finish();
        }
        finally
        {
            stream.Dispose();
        }

        BlockStorage storage = BlockStorage.Create(file.AcquireFile(), 64L);
        PixelPyramidDataset dataset = new PixelPyramidDataset((CachedStream)file.AcquireFile(), layout, tileSize, size, padding, id, flags, options);
        dataset.Store = storage;
        dataset.Initialize(null, null, 0);
        // BlockMap.Create takes the storage's exclusive lock itself.
        dataset.index = BlockMap<long, TileIndexEntry>.Create(storage, dataset, dataset, BlockPointer.FromAbsolute(34L));
        return dataset;
    }
}
