/*
 * Packs and unpacks the 64-bit level-of-detail keys that address blocks of cells, and binds a
 * dataset and its open mode to config nodes. A key holds one 22-bit block index in bits 0–21, a
 * second in bits 22–43, a level in bits 44–50 and an Orientation from bit 51 up. EncodeCell and
 * DecodeTile convert between cell coordinates and keys. PartitionRegion covers a snapped rectangle
 * with keys, level by level. ParentKey, ParentOf and the masking helpers move between levels or
 * add and remove the Orientation. DatasetSerializer exposes a store's id, metadata and source
 * raster as computed fields.
 */
using System;

internal static class ModeCatalog
{
    public static IBinder<IDictionaryStore> Serializer
    {
        get { return DatasetSerializer.Instance.GetInstance(); }
    }

    public static IBinder<Severity> Modes
    {
        get { return _modes.GetInstance(); }
    }

    private static IBinder<Severity> CreateModes()
    {
        IBuilder<Severity> builder = EnumFactory<Severity>.Create("Tinman.Dataset.Mode", TerrainCacheConfig.Instance, null, null, false);
        builder.AddDefault("Open", Severity.Open, null);
        builder.Add("Create", Severity.Create, null);
        builder.Add("Update", Severity.Update, null);
        return builder.Build(false, false);
    }

    /// <summary>
    /// Keeps the block id stored at absolute position nodeCount in step with pObj, and returns that
    /// id with the prefix size now recorded. A null pObj frees any block and leaves -1. Otherwise a
    /// new block is created when none exists yet, or when the prefix size (PrefixSize of a
    /// ConfigBase, else 0) differs from bufferStart. The id is written back only when it changed.
    /// Example: startId -1 and a ConfigBase with PrefixSize 8 create a block, say 96, write 96 and
    /// return (96, 8).
    /// </summary>
    [MemberFlag]
    internal static Pair<long, int> ResolveLodKey(BlockStorage store, long startId, long nodeCount, ISerializable pObj, int bufferStart)
    {
        long start = startId;
        if (pObj == null)
        {
            if (start != -1L)
            {
                store.Free(start);
                start = -1L;
            }
        }
        else
        {
            int serPrefixSize;
            if (pObj is ConfigBase)
            {
                serPrefixSize = ((ConfigBase)pObj).PrefixSize;
            }
            else
            {
                serPrefixSize = 0;
            }
            if (serPrefixSize != bufferStart || startId < 0)
            {
                start = store.Create(ShapeFormat.Of(pObj), startId);
                bufferStart = serPrefixSize;
            }
        }
        if (start != startId)
        {
            startId = start;
            BlockPointer.FromAbsolute(nodeCount).WriteValue(store, start);
        }
        return Pair<long, int>.Create(startId, bufferStart);
    }

    private static readonly SingletonBase<IBinder<Severity>> _modes = new FactorySingleton<IBinder<Severity>>(new FactoryMethod<IBinder<Severity>>(CreateModes));
}

/// <summary>
/// Its schema has only virtual fields. Each handler reads the object being written and fills one
/// field, writing null when the object is not of the needed type or, for georef, has no Source.
/// </summary>
internal sealed class DatasetSerializer : ConfiguratorObject<IDictionaryStore>
{
    private readonly ClassType _nodeType;

    public override ConfigType Schema
    {
        get { return _nodeType; }
    }

    private static void PutGeoref(IFactory factory, string fieldName, ConfigValue value)
    {
        ISourced sourced = factory as ISourced;
        Raster georef;
        if (sourced == null || (georef = sourced.Source) == null)
        {
            value.CopyFrom(ConfigValue.NullValue);
            return;
        }
        value.CopyFrom(georef.ToConfig());
    }

    private static void PutId(IFactory factory, string fieldName, ConfigValue value)
    {
        IDictionaryStore store = factory as IDictionaryStore;
        if (store == null)
        {
            value.CopyFrom(ConfigValue.NullValue);
            return;
        }
        value.CopyFrom(DatasetId.Serializer.ToValue(store.Document));
    }

    private static void PutMetadata(IFactory factory, string fieldName, ConfigValue value)
    {
        IDictionaryStore store = factory as IDictionaryStore;
        if (store == null)
        {
            value.CopyFrom(ConfigValue.NullValue);
            return;
        }
        value.CopyFrom(DatasetInfo.Serializer.ToValue(store.Registry));
    }

    [Constructor]
    public DatasetSerializer()
    {
        _nodeType = ClassType.NewBuilder("Tinman.Dataset", TerrainCacheConfig.Instance)
            .WithConfigurator(this)
            .Open()
            .AddVirtualField("id", DatasetId.Serializer.NodeType, new Handler(PutId), null)
            .AddVirtualField("metadata", DatasetInfo.Serializer.NodeType, new Handler(PutMetadata), null)
            .AddVirtualField("georef", Raster.TypeInfo.NodeType, new Handler(PutGeoref), null)
            .Build();
    }

    internal static readonly SingletonBase<DatasetSerializer> Instance = new DefaultSingleton<DatasetSerializer>();
}

[Tag]
[Flag]
[Inline]
internal struct LodTile
{
    public readonly int Depth;
    public readonly int Step;
    public readonly int Extent;
    public readonly int OriginX;
    public readonly int OriginY;

    [HotPath]
    public int ColumnAt(int level)
    {
        return OriginX + level * Step;
    }

    [HotPath]
    public int RowAt(int level)
    {
        return OriginY + level * Step;
    }

    [Constructor]
    public LodTile(int originX, int originY, int step, int extent, int depth)
    {
        OriginX = originX;
        OriginY = originY;
        Step = step;
        Extent = extent;
        Depth = depth;
    }
}

[Flag]
[Inline]
internal struct MortonCell
{
    public readonly long Key;

    public readonly int X;

    public readonly int Y;

    public MortonCell(long key, int x, int y)
    {
        Key = key;
        X = x;
        Y = y;
    }
}

internal static class LodCodec
{
    /// <summary>
    /// Inverts EncodeCell for a key without Orientation bits. Level 0 is one grid of 2^23-wide
    /// cells starting at the origin. Any other level L uses cells 2^23 &gt;&gt; ((L - 1) / 3) wide,
    /// offset by half a cell on the first axis, the second, or both as (L - 1) % 3 is 0, 1 or 2.
    /// The two index fields pick a block of 256 cells per axis. Example: key 55 &lt;&lt; 44 gives
    /// mip 54, phase 0, cell size 32 and origins 16 and 0.
    /// </summary>
    [HotPath, Factory]
    public static LodTile DecodeTile(long lod, int rows = 1073741824, int cols = 1073741824)
    {
        int mip = (int)(lod >> 44);
        if (mip == 0)
        {
            return new LodTile(0, 0, 8388608, (rows >> 23) + 1, (cols >> 23) + 1);
        }
        --mip;
        int hStart, wStart;
        switch (mip % 3)
        {
            case 0:
                hStart = 4194304;
                wStart = 0;
                break;
            case 1:
                hStart = 0;
                wStart = 4194304;
                break;
            default:
                hStart = 4194304;
                wStart = 4194304;
                break;
        }
        mip /= 3;
        int colSize = 8388608 >> mip;
        int stride = colSize << 8;
        int h = (hStart >> mip) + (int)(lod & 0x3fffff) * stride;
        int w = (wStart >> mip) + (int)((lod >> 22) & 0x3fffff) * stride;
        // Counts cell origins up to the bound, clamped to 0..256. Example: rows 100, h 16 and size
        // 32 give 84 / 32 + 1 = 3 cells, at 16, 48 and 80.
        int nh = MathUtil.Clamp((rows - h) / colSize + 1, 0, 256);
        int ncol = MathUtil.Clamp((cols - w) / colSize + 1, 0, 256);
        return new LodTile(h, w, colSize, nh, ncol);
    }

    /// <summary>
    /// Finds the level whose grid has a cell origin at (r, c). den is the number of trailing zero
    /// bits shared by the low 23 bits of r and c, found by testing 16, 8, 4, 2 and 1 bits in turn.
    /// The level is (22 - den) * 3 plus a phase of 1 to 3, taken from which shifted coordinate is
    /// odd; at least one is, because den stops at the lowest set bit. Example: r 16, c 0 give den
    /// 4, rr 1, cc 0, level 55, key 55 &lt;&lt; 44, X 0 and Y 0.
    /// </summary>
    [HotPath, Factory]
    public static MortonCell EncodeCell(int r, int c)
    {
        int blend = (r | c) & 0x7fffff;
        int den = 0;
        if ((blend & 0xffff) == 0)
        {
            blend >>= 0x10;
            den += 0x10;
        }
        if ((blend & 0xff) == 0)
        {
            blend >>= 8;
            den += 8;
        }
        if ((blend & 0x0f) == 0)
        {
            blend >>= 4;
            den += 4;
        }
        if ((blend & 0x03) == 0)
        {
            blend >>= 2;
            den += 2;
        }
        if ((blend & 0x01) == 0)
        {
            blend >>= 1;
            ++den;
        }
        // Both low parts are zero, so the point sits on the level-0 grid: the key is 0 and the
        // coordinates, shifted down 23 bits, are the cell indices.
        if (blend == 0)
        {
            return new MortonCell(0, r >> 23, c >> 23);
        }
        int rr = r >> den;
        int cc = c >> den;
        int nr = rr >> 1;
        int nc = cc >> 1;
        return new MortonCell(((22 - den) * 3L + (rr & 1) + ((cc & 1) << 1) << 44) +
            ((long)nc >> 8 << 22) + (nr >> 8), nr & 0x0ff, nc & 0xff);
    }

    /// <summary>
    /// Splits a region, snapped outward to multiples of maxSize and capped at 2^30, into one
    /// LodPart per level and 256-cell block that holds at least one cell origin inside it. Each
    /// part carries the block key tagged with the region's Face, the first used cell indices, the
    /// cells per output step and output steps per cell, the first cell's position in maxSize units
    /// from the snapped corner, and cell counts.
    /// </summary>
    [Factory]
    public static LodPartList PartitionRegion(CubemapRect region, int maxSize, LodPartList reuse = null)
    {
        LodPartList result = reuse;
        if (result != null)
        {
            result.Clear();
        }
        int left = MathUtil.FloorDiv(region.Left, maxSize) * maxSize;
        int top = MathUtil.FloorDiv(region.Top, maxSize) * maxSize;
        int right = MathUtil.CeilDiv(MathUtil.Min(1073741824, region.Right), maxSize) * maxSize;
        int bottom = MathUtil.CeilDiv(MathUtil.Min(1073741824, region.Bottom), maxSize) * maxSize;
        if (left > right || top > bottom)
        {
            return LodPartList.Empty;
        }
        CubemapRect clipped = CubemapRect.FromCorners(left, top, right, bottom, region.Face);
        for (int i = 0; i < 70; ++i)
        {
            int mag = i - 1;
            int mmag = mag / 3;
            int add = i == 0 || mag % 3 == 1 ? 0 : 4194304 >> mmag;
            int aend = i == 0 || mag % 3 == 0 ? 0 : 4194304 >> mmag;
            // Stops at the first level whose half-cell offset is below maxSize. Example: maxSize
            // 64 keeps levels 0 to 51 (offset 64 at level 51) and stops at level 52, where the
            // offset is 32.
            if ((add | aend) != 0 && (add | aend) < maxSize) break;
            long code = (long)i << 0x2c;
            int height = 8388608 >> mmag;
            int h, w, me, mi;
            // These are inclusive ranges of cell indices whose origin (add or aend plus k times
            // the cell size) falls inside the snapped rectangle. The low bound rounds up and the
            // high bound rounds down.
            h = MathUtil.CeilDiv(clipped.Left - add, height);
            w = MathUtil.CeilDiv(clipped.Top - aend, height);
            me = MathUtil.FloorDiv(clipped.Right - add, height);
            mi = MathUtil.FloorDiv(clipped.Bottom - aend, height);
            if (h <= me && w <= mi)
            {
                int s0, s1;
                s0 = h >> 0x8;
                s1 = w >> 0x8;
                int mcend = me >> 0x8, mrend = mi >> 0x08;
                for (int r = s1; r <= mrend; ++r)
                {
                    long ccode = code + r * 0x400000L + s0;
                    for (int c = s0; c <= mcend; ++c)
                    {
                        int ri = c << 0x8, cj = r << 0x8;
                        int h3 = MathUtil.Max(0, h - ri), w3 = MathUtil.Max(0, w - cj), me3 = MathUtil.Min(0xff, me - ri), mi3 = MathUtil.Min(0xff, mi - cj);
                        if (h3 <= me3 && w3 <= mi3)
                        {
                            int rows = MathUtil.Max(1, maxSize / height), cols = MathUtil.Max(1, height / maxSize);
                            LodPart lod = new LodPart(WithLevel(ccode, clipped.Face), h3, w3, rows,
                                ((ri + h3) * height + add - clipped.Left) / maxSize,
                                ((cj + w3) * height + aend - clipped.Top) / maxSize,
                                cols, (me3 - h3) / rows + 1, (mi3 - w3) / rows + 1);
                            if (result == null)
                            {
                                result = new LodPartList();
                            }
                            result.Add(lod);
                        }
                        ++ccode;
                    }
                }
            }
        }
        if (result == null)
        {
            TinmanException.Report("LodPartition.ForRegion", null);
            return null;
        }
        return result;
    }

    /// <summary>
    /// Builds a key three levels finer, where cells are half as wide, so both block indices double.
    /// Bit 0 of childIndex goes into the low field and bit 1 into the high one, and ParentOf undoes
    /// this for levels 1 and up. Levels 67 and above return -1. Example: level 1, indices (0, 0)
    /// and childIndex 3 give level 4 with indices (1, 1).
    /// </summary>
    [HotPath]
    public static long ParentKey(long lod, int childIndex)
    {
        int l = (int)(lod >> 44);
        if (l >= 67) return -1L;
        int code = (int)(lod & 0x3fffff);
        int path = (int)((lod >> 22) & 0x3fffff);
        return (long)(l + 3) << 0x2c | (long)((path << 1 | childIndex >> 1)) << 0x16 | (long)((code << 1 | (childIndex & 1)));
    }

    [HotPath]
    public static long StripLevel(long lod)
    {
        return lod & (1L << 51) - 1;
    }

    [HotPath]
    public static Orientation LevelOf(long lod)
    {
        return (Orientation)(lod >> 0x33);
    }

    [HotPath]
    public static long WithLevel(long lod, Orientation dimension = Orientation.NegativeZ)
    {
        return ((long)dimension << 0x33) | lod;
    }

    /// <summary>
    /// Matches DecodeTile's cell width. (level - 1) / 3 truncates toward zero, so levels 0 to 3 all
    /// give 2^23, and level 55 gives 8388608 &gt;&gt; 18 = 32.
    /// </summary>
    [HotPath]
    public static int CellSize(long lod)
    {
        return 8388608 >> (int)((lod >> 0x2c) - 1) / 3;
    }

    /// <summary>
    /// Goes three levels coarser by halving both block indices. Levels 1 to 3 collapse to the
    /// level-0 key 0, and level 0 or a negative key returns -1. Orientation bits would read as a
    /// level of 128 or more, so Normalize strips them before calling.
    /// </summary>
    [HotPath]
    public static long ParentOf(long lod)
    {
        int level = (int)(lod >> 44);
        if (level <= 0) return -1L;
        if (level <= 3) return 0;
        int code = (int)(lod & 0x3fffff);
        int path = (int)((lod >> 22) & 0x3fffff);
        return (long)(level - 3) << 0x2c | (long)(path >> 1) << 0x16 | (code >> 1);
    }

    [HotPath]
    public static long Normalize(long lod)
    {
        return WithLevel(ParentOf(StripLevel(lod)), LevelOf(lod));
    }

    [HotPath]
    public static long LevelBase(int level)
    {
        return (long)level << 0x2c;
    }
}

[Tag]
[Flag]
[Inline]
internal struct LodPart : IEquatable<LodPart>
{
    public readonly int Y;
    public readonly int X;
    public readonly int Width;
    public readonly int Height;
    public readonly int Offset;
    public readonly int Stride;
    public readonly int Level;
    public readonly long Key;
    public readonly int Flags;

    public bool Equals(LodPart other)
    {
        return Y == other.Y && X == other.X && Width == other.Width && Height == other.Height &&
            Offset == other.Offset && Stride == other.Stride && Level == other.Level &&
            Key == other.Key && Flags == other.Flags;
    }

    /// <summary>
    /// The parameters come in a different order from the field declarations, so callers must match
    /// arguments by parameter name, not by field layout.
    /// </summary>
    internal LodPart(long key, int x, int width, int y, int offset, int stride, int height, int flags, int level)
    {
        Key = key;
        X = x;
        Width = width;
        Y = y;
        Offset = offset;
        Stride = stride;
        Height = height;
        Flags = flags;
        Level = level;
    }
}

internal sealed class LodPartList : ReadOnlyIndexedListBase<LodPart>
{
    private readonly IIndexedList<LodPart> _parts;

    public override int Count
    {
        get { return _parts.Count; }
    }

    public LodPartList()
        : base(null)
    {
        _parts = new ArrayList<LodPart>(12);
    }

    public override LodPart GetAt(int index)
    {
        return _parts.GetAt(index);
    }

    public override System.Collections.Generic.IEnumerator<LodPart> GetEnumerator()
    {
        return _parts.GetEnumerator();
    }

    public override int IndexOf(LodPart item)
    {
        return _parts.IndexOf(item);
    }

    internal void Add(LodPart part)
    {
        _parts.Add(part);
    }

    internal void Clear()
    {
        _parts.Clear();
    }

    [Singleton]
    internal static readonly LodPartList Empty = new LodPartList();
}
