/*
 * Holds decal parameters and a decal texture and writes the changed ones into a parameter table,
 * each value guarded by its own dirty bit read through GetFlags. BindBuffer declares the slots,
 * which otherwise stay -1. Release clears the texture through its setter, so that change is
 * flagged like any other.
 */
using System;

internal sealed partial class DecalState : GraphicsObject2
{
    /// <summary>
    /// Dirty bits: clip 1, color 2, offset 4, slices 8, texture 16, u 32, v 64, warp 128, weights
    /// 256.
    /// </summary>
    private FloatVector4 clip;
    /// <summary>
    /// Packed color, expanded to four floats by PackedColor.ToFloatColor at upload.
    /// </summary>
    private long color;
    private FloatVector4 offset;
    private IntVector4 slices;
    private int textureSlot;
    private int clipSlot;
    private int colorSlot;
    private int offsetSlot;
    private int slicesSlot;
    private int uSlot;
    private int vSlot;
    private int warpSlot;
    private int weightsSlot;
    private IGridSlice texture;
    private Vector32 u;
    private Vector32 v;
    private AffineMatrix warp;
    private FloatVector4 weights;
    public IGridSlice DecalTexture
    {
        set
        {
            // Compares references, so assigning the same texture object again marks nothing.
            if (texture == value)
            {
                return;
            }
            texture = value;
            SetFlag(16L);
        }
    }
    public DecalState() : base("Decal")
    {
        clip = FloatVector4.Zero;
        offset = FloatVector4.Zero;
        slices = IntVector4.Zero;
        u = Vector32.Zero;
        v = Vector32.Zero;
        warp = AffineMatrix.Identity;
        weights = FloatVector4.Zero;
        textureSlot = -1;
        clipSlot = -1;
        colorSlot = -1;
        offsetSlot = -1;
        slicesSlot = -1;
        uSlot = -1;
        vSlot = -1;
        warpSlot = -1;
        weightsSlot = -1;
    }
    public override void Upload(ITableSource table, bool force = false)
    {
        long flags = GetFlags();
        if ((flags & 2L) != 0L)
        {
            table.SetFloat4(colorSlot, 0, PackedColor.ToFloatColor(color));
        }
        if ((flags & 1L) != 0L)
        {
            table.SetFloat4(clipSlot, 0, clip);
        }
        if ((flags & 4L) != 0L)
        {
            table.SetFloat4(offsetSlot, 0, offset);
        }
        if ((flags & 8L) != 0L)
        {
            // An all-zero slices vector is sent as four -1 values; any other value is converted
            // component by component, so (2,0,0,0) is sent as (2,0,0,0).
            table.SetFloat4(slicesSlot, 0, slices.Equals(IntVector4.Zero) ? new FloatVector4(-1f, -1f, -1f, -1f) : Converter.ToFloat(slices));
        }
        // The texture is the only entry that force rewrites even when its bit is clear.
        if (force || (flags & 16L) != 0L)
        {
            table.SetTexture(textureSlot, 0, texture);
        }
        if ((flags & 32L) != 0L)
        {
            table.SetFloat3(uSlot, 0, u);
        }
        if ((flags & 64L) != 0L)
        {
            table.SetFloat3(vSlot, 0, v);
        }
        if ((flags & 128L) != 0L)
        {
            table.SetAffine(warpSlot, 0, warp);
        }
        if ((flags & 256L) != 0L)
        {
            table.SetFloat4(weightsSlot, 0, weights);
        }
    }
    public override void Release()
    {
        DecalTexture = null;
    }
    public override void BindBuffer(ITableSource table, int options = 0)
    {
        textureSlot = table.Declare(LayerKind.Texture, "g_decal", 0);
        clipSlot = table.Declare(LayerKind.Float4, "g_decalClip", 0);
        colorSlot = table.Declare(LayerKind.Float4, "g_decalColor", 0);
        offsetSlot = table.Declare(LayerKind.Float4, "g_decalOffset", 0);
        uSlot = table.Declare(LayerKind.Float3, "g_decalU", 0);
        vSlot = table.Declare(LayerKind.Float3, "g_decalV", 0);
        warpSlot = table.Declare(LayerKind.Affine, "g_decalWarp", 0);
        // Option bit 1 returns here and leaves slicesSlot and weightsSlot at -1; the terrain
        // technique passes 1 in its basic case.
        if ((options & 1) != 0)
        {
            return;
        }
        slicesSlot = table.Declare(LayerKind.Float4, "g_decalSlices", 0);
        weightsSlot = table.Declare(LayerKind.Float4, "g_decalWeights", 0);
    }
}
