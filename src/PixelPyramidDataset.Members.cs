using System;

internal sealed partial class PixelPyramidDataset
{
    // The tile index stores TileEntry2 records keyed by the packed patch key.
    int IEntrySerializer<long, TileEntry2>.Compare(long key, TileEntry2 entry) => CompareKey(key, entry);

    long IEntrySerializer<long, TileEntry2>.GetKey(TileEntry2 entry) => __n5989eab3da2adea1147e80bd(entry);

    TileEntry2 IKeyComparer<TileEntry2>.Read(BinaryStream stream) => __neff8cf1c8c7be4f5905ec17b(stream);

    void IKeyComparer<TileEntry2>.Write(BinaryStream stream, TileEntry2 entry) => WriteEntry(stream, entry);
}
