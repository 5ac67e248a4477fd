/// <summary>
/// The shadow options of an effect: one texture and transform per cascade (g_shadowMap,
/// g_shadowMatrix), the blend between neighbouring cascades and the depth range. Flag 1 marks the
/// split blend, 2 the depth range.
/// </summary>
internal class RenderOptions : GraphicsObject2
{
    public const int CascadeCount = 3;

    public readonly FixedList<CascadeParameters> Cascades = new FixedList<CascadeParameters>(CascadeCount);

    private FloatVector4 splitBlend;

    private float depthRange;

    private int mapSlot = -1;

    private int matrixSlot = -1;

    private int blendSlot = -1;

    private int rangeSlot = -1;

    public RenderOptions() : base("ShadowOptions")
    {
    }

    public FloatVector4 SplitBlend
    {
        get
        {
            return splitBlend;
        }
        set
        {
            if (!splitBlend.Equals(value))
            {
                splitBlend = value;
                SetFlag(1L);
            }
        }
    }

    public float DepthRange
    {
        get
        {
            return depthRange;
        }
        set
        {
            if (depthRange != value)
            {
                depthRange = value;
                SetFlag(2L);
            }
        }
    }

    public override long GetFlags()
    {
        return base.GetFlags() | Cascades.FlagOrDefault(4L);
    }

    public override void SetAllFlags(bool value)
    {
        base.SetAllFlags(value);
        Cascades.SetAllFlags(value);
    }

    public override void Upload(ITableSource table, bool force = false)
    {
        long flags = GetFlags();
        for (int i = 0; i < Cascades.Count; i++)
        {
            CascadeParameters cascade = Cascades.GetItem(i);
            long cascadeFlags = cascade.GetFlags();
            if (force || (cascadeFlags & 1L) != 0L)
            {
                table.SetTexture(mapSlot, i, cascade.Texture);
            }
            if (force || (cascadeFlags & 2L) != 0L)
            {
                table.SetBlend(matrixSlot, i, cascade.Transform);
            }
        }
        if (force || (flags & 1L) != 0L)
        {
            table.SetVector4(blendSlot, 0, splitBlend);
        }
        if (force || (flags & 2L) != 0L)
        {
            table.SetFloat(rangeSlot, 0, depthRange);
        }
    }

    public override void BindBuffer(ITableSource table, int options = 0)
    {
        mapSlot = table.AddSlot(LayerKind.Texture, "g_shadowMap", CascadeCount);
        matrixSlot = table.AddSlot(LayerKind.Matrix, "g_shadowMatrix", CascadeCount);
        blendSlot = table.AddSlot(LayerKind.Float4, "g_shadowSplitBlend", 0);
        rangeSlot = table.AddSlot(LayerKind.Float, "g_shadowDepthRange", 0);
    }

    public override void Release()
    {
        Cascades.Release();
    }
}
