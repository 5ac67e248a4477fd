/// <summary>
/// Holds one tile's texture, bounds, offset, slice, axis vectors and gamma, and writes each into
/// element index of its own parameter array when that value's dirty bit is set. BindBuffer picks
/// the element and registers every array at twice the constructor capacity; Upload uses the stored
/// handles, so it must follow BindBuffer. Only the texture binding is also rewritten on force.
/// </summary>
internal sealed class TextureTile : GraphicsObject2
{
    private FloatVector4 bounds = FloatVector4.Zero;

    private float gamma = 1f;

    private int index;

    private FloatVector4 offset = FloatVector4.Zero;

    private int slice;

    private int gammaSlot = -1;

    private int textureSlot = -1;

    private int boundsSlot = -1;

    private int offsetSlot = -1;

    private int sliceSlot = -1;

    private int uSlot = -1;

    private int vSlot = -1;

    private readonly int capacity;

    private IGridSlice texture;

    private Vector32 u = Vector32.Zero;

    private Vector32 v = Vector32.Zero;

    public IGridSlice Texture
    {
        set
        {
            if (texture == value)
            {
                return;
            }

            texture = value;
            // Bits tested in Upload: 1 bounds, 2 gamma, 4 offset, 8 slice, 16 texture, 32 u, 64 v.
            SetFlag(16L);
        }
    }

    public TextureTile(int capacity = 3)
        : base("TextureTile")
    {
        this.capacity = capacity;
    }

    public override void Upload(ITableSource table, bool force = false)
    {
        var flags = GetFlags();
        if ((flags & 1) != 0L)
        {
            table.SetVector4(boundsSlot, index, bounds);
        }

        if ((flags & 4) != 0L)
        {
            table.SetVector4(offsetSlot, index, offset);
        }

        if (force || (flags & 0x10) != 0L)
        {
            table.SetTexture(textureSlot, index, texture);
        }

        if ((flags & 8) != 0L)
        {
            table.SetInt(sliceSlot, index, slice);
        }

        if ((flags & 0x20) != 0L)
        {
            table.SetVector3(uSlot, index, u);
        }

        if ((flags & 0x40) != 0L)
        {
            table.SetVector3(vSlot, index, v);
        }

        if ((flags & 2) != 0L)
        {
            table.SetFloat(gammaSlot, index, gamma);
        }
    }

    public override void Release()
    {
        Texture = null;
    }

    public override void BindBuffer(ITableSource table, int options = 0)
    {
        // The low four bits pick the element; bit 16 drops the slice array. TexturingBatch passes
        // 3 + its index for the primary tile and its index for the secondary, so with the default
        // capacity of 3 the six entries hold secondary tiles at 0 to 2 and primary tiles at 3 to
        // 5.
        index = options & 0xF;
        var skipSlice = (options & 0x10) != 0;
        offsetSlot = table.Register(LayerKind.Vector4, "g_tileOffset", capacity * 2);
        uSlot = table.Register(LayerKind.Vector3, "g_tileU", capacity * 2);
        vSlot = table.Register(LayerKind.Vector3, "g_tileV", capacity * 2);
        boundsSlot = table.Register(LayerKind.Vector4, "g_tileBounds", capacity * 2);
        textureSlot = table.Register(LayerKind.Texture, "g_tileTexture", capacity * 2);
        if (skipSlice)
        {
            // Without a slice array the handle stays -1.
            sliceSlot = -1;
        }
        else
        {
            sliceSlot = table.Register(LayerKind.Int, "g_tileSlice", capacity * 2);
        }

        gammaSlot = table.Register(LayerKind.Float, "g_tileGamma", capacity * 2);
    }
}
