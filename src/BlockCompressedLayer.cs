internal sealed partial class BlockCompressedLayer : FloatSampleBuffer {
    public override RenderFlags2 Format => RenderFlags2.BlockCompressed;

    /// <summary>
    /// Takes a layer from the shared pool; the cast holds because that pool's Allocate only creates
    /// BlockCompressedLayer instances.
    /// </summary>
    [Factory]
    public static BlockCompressedLayer Rent(int width, int height, int channels) =>
        (BlockCompressedLayer) Pool.GetInstance().Rent(width, height, channels);

    /// <summary>
    /// Runs the base bookkeeping first, then hands this layer back to the shared pool, from which a
    /// later Rent can hand it out again.
    /// </summary>
    public override void MarkDirty() {
        base.MarkDirty();
        Pool.GetInstance().Return(this);
    }

    /// <summary>
    /// Each column spans four chunk slots: the first ChannelCount are decoded and k skips the rest,
    /// so with 3 channels slots 0 to 2 are read and slot 3 is dropped. Assumes ChannelCount is at
    /// most 4.
    /// </summary>
    public override void AssignRow(int y, AudioChunk chunk) {
        var k = 4 - ChannelCount;
        var dstI = Offset(y);
        var srcI = 0;
        for (var y2 = 0; y2 < ColumnCount; ++y2) {
            // Empty columns write zeros but still advance four slots to stay aligned with the next
            // column.
            if (chunk.IsEmpty(y2)) {
                for (var x = 0; x < ChannelCount; ++x)
                    Storage[dstI++] = 0.0f;
                srcI += 4;
            } else {
                for (var x = 0; x < ChannelCount; ++x) {
                    Storage[dstI] = Decode(chunk.Values[srcI++]);
                    ++dstI;
                }
                srcI += k;
            }
        }
    }

    /// <summary>
    /// Inverse of AssignRow: writes ChannelCount encoded samples per column, then pads each column
    /// to four slots with an encoded zero.
    /// </summary>
    public override void ReplaceItem(int y, AudioChunk chunk) {
        var srcI = StartOffset + y * StrideBytes;
        var dstI = 0;
        for (var x1 = 0; x1 < ColumnCount; ++x1) {
            for (var x2 = 0; x2 < ChannelCount; ++x2) {
                chunk.Values[dstI++] = Encode(Storage[srcI]);
                ++srcI;
            }
            for (var x2 = ChannelCount; x2 < 4; ++x2)
                chunk.Values[dstI++] = Encode(0.0f);
        }
    }

    /// <summary>
    /// Fresh, tightly packed storage; the constructor gives it SignedRange rather than this layer's
    /// ColorMap.
    /// </summary>
    protected override SampleBuffer<float> CreateBuffer(int width, int height) {
        var arr = new float[width * height * ChannelCount];
        return new BlockCompressedLayer(width, height, 0, width * ChannelCount, ChannelCount, arr);
    }

    /// <summary>
    /// Shares Storage, so writes through the view reach this layer; ColorMap is copied after the
    /// constructor has set the default.
    /// </summary>
    protected override SampleBuffer<float> CreateView(int width, int height, int start, int stride) =>
        new BlockCompressedLayer(width, height, start, stride, ChannelCount, Storage) { ColorMap = ColorMap };

    internal BlockCompressedLayer(int width, int height, int start, int stride, int channels, float[] storage) : base(width, height, start, stride, channels, storage) {
        ColorMap = SignedRange;
    }

    [HotPath]
    private float Decode(int value) =>
        (float) (value * MapOffset.Scale + MapOffset.Shift);

    /// <summary>
    /// Adding 0.5 before truncation rounds to nearest, so 3.6 becomes 4; the clamp keeps results
    /// within 24 bits.
    /// </summary>
    [HotPath]
    private int Encode(float value) =>
        (int) MathUtil.Clamp(value * MapScale.Scale + MapScale.Shift + 0.5, 0, 0x00_FF_FF_FF);

    public static readonly ColorMapping SignedRange
        = new ColorMapping(-1.0, 1.0, 0.0, 0xFF_FF_FF);

    private static readonly SingletonBase<BlockLayerPool> Pool =
        new DefaultSingleton<BlockLayerPool>();
}

internal sealed class BlockLayerPool : BufferPool {
    /// <summary>
    /// Empties the layer and restores the default mapping, so the next renter inherits neither its
    /// size nor a changed ColorMap.
    /// </summary>
    protected override void Reclaim(IBoundedLayout item) {
        var layer = (BlockCompressedLayer) item;
        layer.Resize(0, 0, -1, -1, 1);
        layer.ColorMap = BlockCompressedLayer.SignedRange;
    }

    protected override IBoundedLayout Allocate(int width, int height, int channels) {
        var arr = new float[width * height * channels];
        return new BlockCompressedLayer(width, height, 0, width * channels, channels, arr);
    }

    protected override int GetKind(IBoundedLayout item) =>
        ((BlockCompressedLayer) item).Channels;

    [Constructor]
    public BlockLayerPool() : base(0x02_00_00_00) { }
}
