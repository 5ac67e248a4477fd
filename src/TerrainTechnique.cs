/*
 * Assembles the terrain technique from camera, decal, lighting, material, shadow, option and
 * highlight states, plus its own layer-blend, highlight-color and vertex-blend values. Level is
 * fixed per instance and decides which bindings, uploads and shader stages exist. Shadow data is
 * bound and uploaded only from Tessellation up, and the Basic level trims the decal, terrain and
 * highlight layouts. Setters mark dirty bits 4, 8 and 512, and GetFlags folds each child into its
 * own bit so one check covers the whole tree. BindBuffer must run before Upload so the slot
 * indices are declared.
 */
using System;

internal sealed partial class TerrainTechnique : GraphicsObject2
{
    public readonly CameraState Camera;
    public readonly DecalState Decal;
    public readonly LightingState Environment;
    public readonly TerrainMaterial Terrain;
    public readonly ShadowState Shadow;
    public readonly RenderOptions Material2;
    public readonly TerrainTexture Highlight;
    /// <summary>
    /// Feature level compared by order, so Tessellation and every level above it share the
    /// tessellation path.
    /// </summary>
    private readonly Edge2 level;
    private long highlightColor;
    /// <summary>
    /// Dirty bit 8; Upload derives both the range and the blend range of g_layerBlend from it.
    /// </summary>
    private UnitMap bounds;
    /// <summary>
    /// Slot indices set by BindBuffer.
    /// </summary>
    private int layerBlendSlot;
    private int highlightSlot;
    private int vertexBlendSlot;
    private FloatVector4 vertexBlend;
    public Edge2 Level
    {
        get
        {
            return level;
        }
    }
    public long HighlightColor
    {
        set
        {
            if (highlightColor == value)
            {
                return;
            }
            highlightColor = value;
            SetFlag(4L);
        }
    }
    public UnitMap Bounds
    {
        set
        {
            if (bounds.Equals(value))
            {
                return;
            }
            bounds = value;
            SetFlag(8L);
        }
    }
    public FloatVector4 VertexBlend
    {
        set
        {
            if (vertexBlend.Equals(value))
            {
                return;
            }
            vertexBlend = value;
            SetFlag(512L);
        }
    }
    public static Edge2 FindMaxLevel(IElementNode node)
    {
        // Starts at Compute and steps down until node reports support for a technique at that
        // level; if no level above Basic is supported, Basic is returned without being checked.
        Edge2 candidate = Edge2.Compute;
        for (; candidate > Edge2.Basic && !node.IsSupported(new TerrainTechnique(candidate)); candidate--)
        {
        }
        return candidate;
    }
    public static Edge2 FindMinLevel(IElementNode node)
    {
        // Mirror of FindMaxLevel: walks up from Basic and returns Compute when no lower level is
        // supported, again without testing Compute itself.
        Edge2 candidate = Edge2.Basic;
        for (; candidate < Edge2.Compute && !node.IsSupported(new TerrainTechnique(candidate)); candidate++)
        {
        }
        return candidate;
    }
    public override void Upload(ITableSource table, bool force = false)
    {
        long flags = GetFlags();
        if ((flags & 8L) != 0L)
        {
            Vector2f range;
            UnitMap blend;
            // The Basic level, or bounds constant at 0, enables the whole blend; bounds constant
            // at 1 disables it.
            if (level == Edge2.Basic || bounds.IsConstantAt(0d))
            {
                blend = UnitMap.Everything;
            }
            else if (bounds.IsConstantAt(1d))
            {
                blend = UnitMap.Impossible;
            }
            else
            {
                // Otherwise the inverse at 1 is divided by 1.1 and by 1.21 to get the blend range,
                // so an inverse of 121 gives Between(110, 100).
                double inverse = bounds.Invert(1d);
                blend = UnitMap.Between(inverse / 1.1000000000000001, inverse / 1.21);
            }
            range = bounds.ToSingles();
            Vector2f blendRange = blend.ToSingles();
            // Packs the bounds range into x and y and the blend range into z and w.
            table.SetFloat4(layerBlendSlot, 0, new FloatVector4(range.X, range.Y, blendRange.X, blendRange.Y));
        }
        if ((flags & 4L) != 0L)
        {
            table.SetFloat4(highlightSlot, 0, PackedColor.ToFloatColor(highlightColor));
        }
        if ((flags & 512L) != 0L)
        {
            table.SetFloat4(vertexBlendSlot, 0, vertexBlend);
        }
        // Children upload after the technique's own values; Shadow is skipped below Tessellation
        // because BindBuffer never declares its slots there.
        Camera.Upload(table, force);
        Environment.Upload(table, force);
        Terrain.Upload(table, force);
        if (level >= Edge2.Tessellation)
        {
            Shadow.Upload(table, force);
        }
        Material2.Upload(table, force);
        Decal.Upload(table, force);
        Highlight.Upload(table, force);
    }
    public override long GetFlags()
    {
        // Each child's state goes into a distinct bit (1, 2, 16, 32, 64, 128, 256) beside the own
        // bits 4, 8 and 512; Shadow is included even at levels where it is never uploaded.
        return base.GetFlags() | Camera.FlagOrDefault(1L) | Decal.FlagOrDefault(2L) | Environment.FlagOrDefault(16L) | Terrain.FlagOrDefault(32L) | Shadow.FlagOrDefault(64L) | Material2.FlagOrDefault(128L) | Highlight.FlagOrDefault(256L);
    }
    public override void SetAllFlags(bool value)
    {
        base.SetAllFlags(value);
        Camera.SetAllFlags(value);
        Decal.SetAllFlags(value);
        Environment.SetAllFlags(value);
        Terrain.SetAllFlags(value);
        Shadow.SetAllFlags(value);
        Material2.SetAllFlags(value);
        Highlight.SetAllFlags(value);
    }
    public override void Release()
    {
        Camera.Release();
        Decal.Release();
        Environment.Release();
        Terrain.Release();
        Shadow.Release();
        Material2.Release();
        Highlight.Release();
    }
    public void UpdateVertexBlend(CameraSettings settings, IPlaybackSource source)
    {
        // The w component is log2(pi * speed^2), computed by dividing the natural log by ln 2.
        double resolution = settings.Resolution(1d, 1d, false);
        double speed = source.Speed;
        // Resolution 2 and speed 1 give (2, 4, 1, log2 pi, about 1.65); VertexBlend compares
        // before storing, so repeated calls with the same inputs flag nothing.
        VertexBlend = new FloatVector4((float)resolution, (float)(resolution * resolution), (float)speed, (float)(MathUtil.Log(3.1415926535897931 * speed * speed) / 0.69314718055994529));
    }
    public override void BindBuffer(ITableSource table, int options = 0)
    {
        // Option bit 1 overrides Basic, so the full layouts are declared even at that level.
        bool basic = level == Edge2.Basic && (options & 1) == 0;
        layerBlendSlot = table.Declare(LayerKind.Float4, "g_layerBlend", 0);
        vertexBlendSlot = table.Declare(LayerKind.Float4, "g_vertexBlend", 0);
        highlightSlot = table.Declare(LayerKind.Float4, "g_terrainHighlight", 0);
        Camera.BindBuffer(table, 0);
        // In the basic case decal gets 1 (no slices or weights), terrain 11 and highlight 1;
        // otherwise they get 0, 4 and 0.
        Decal.BindBuffer(table, basic ? 1 : 0);
        Environment.BindBuffer(table, 0);
        Terrain.BindBuffer(table, basic ? 11 : 4);
        if (level >= Edge2.Tessellation)
        {
            Shadow.BindBuffer(table, 0);
        }
        Material2.BindBuffer(table, 0);
        Highlight.BindBuffer(table, basic ? 1 : 0);
    }
    public override void DescribeShaders(ILogSink builder, int options = 0)
    {
        string sectorList = "      CS | Triangulate.CS_SectorList       | Tinman";
        string triangleTerminal = "CS | Triangulate.CS_TriangleTerminal | Tinman";
        string geometryMaterial = "        GS | Terrain.GS_Material             | Tinman";
        string pixelColor = "           PS | Terrain.PS_Color                | Tinman";
        string pixelDecal = "           PS | Terrain.PS_Decal                | Tinman";
        string pixelHighlight = "       PS | Terrain.PS_Highlight            | Tinman";
        string pixelMaterial = "        PS | Terrain.PS_Material             | Tinman";
        string pixelShadow = "          PS | Terrain.PS_Shadow               | Tinman";
        string pixelTexture = "         PS | Terrain.PS_Texture              | Tinman";
        string pixelWireframe = "       PS | Terrain.PS_Wireframe            | Tinman";
        string vertexColor = "           VS | Terrain.VS_Color                | Tinman";
        string vertexDecal = "           VS | Terrain.VS_Decal                | Tinman";
        string vertexMaterial1 = "       VS | Terrain.VS_Material1            | Tinman";
        string vertexMaterial2 = "       VS | Terrain.VS_Material2            | Tinman";
        string vertexMaterial;
        string vertexShadow = "          VS | Terrain.VS_Shadow               | Tinman";
        string vertexTexture = "         VS | Terrain.VS_Texture              | Tinman";
        // Basic uses VS_Material1 and every higher level uses VS_Material2 for the material and
        // wireframe passes.
        vertexMaterial = Level == Edge2.Basic ? vertexMaterial1 : vertexMaterial2;
        builder.AddPass(3);
        // Passes 0 to 7 match the names in DescribeSlot; passes 8 and 9 get shaders only at
        // Tessellation and above.
        builder.AddShaders(0, pixelColor, vertexColor, null, null, null);
        builder.AddShaders(1, pixelDecal, vertexDecal, null, null, null);
        builder.AddShaders(2, vertexColor, pixelHighlight, null, null, null);
        builder.AddShaders(5, vertexShadow, pixelShadow, null, null, null);
        builder.AddShaders(6, vertexTexture, pixelTexture, null, null, null);
        builder.AddShaders(7, vertexMaterial, pixelWireframe, null, null, null);
        for (int pass = 0; pass <= 1; pass++)
        {
            builder.AddShaders(3 + pass, vertexMaterial, pixelMaterial, null, null, null);
        }
        // At the Geometry level a geometry shader is added to both material passes and to the
        // wireframe pass.
        if (Level == Edge2.Geometry)
        {
            for (int pass = 0; pass <= 1; pass++)
            {
                builder.AddShaders(3 + pass, geometryMaterial, null, null, null, null);
                builder.AddShaders(7, geometryMaterial, null, null, null, null);
            }
        }
        else if (Level >= Edge2.Tessellation)
        {
            // From Tessellation up, the material and wireframe passes get the TP and TV stages
            // instead of a geometry shader.
            string patchMaterial = "TP | Terrain.TP_Material | Tinman";
            string tessellatedMaterial = "TV | Terrain.TV_Material | Tinman";
            for (int pass = 0; pass <= 1; pass++)
            {
                builder.AddShaders(3 + pass, patchMaterial, tessellatedMaterial, null, null, null);
            }
            builder.AddShaders(7, patchMaterial, tessellatedMaterial, null, null, null);
        }
        if (Level >= Edge2.Tessellation)
        {
            // The compute passes, their constant buffer and the three defines are added only at
            // Tessellation and above.
            builder.AddShaders(8, sectorList, null, null, null, null);
            builder.AddShaders(9, triangleTerminal, null, null, null, null);
            builder.AddConstantBuffer("CB_Compute_Static");
            builder.AddDefine("g_input", false);
            builder.AddDefine("g_slices", false);
            builder.AddDefine("g_structure", false);
        }
        // The vertex attributes, constant buffers and samplers from here on are declared for every
        // level.
        builder.AddVertexAttribute("data_Color", 0, Direction2.UByte4N, 0, 1);
        builder.AddVertexAttribute("data_CoordsHigh", 0, Direction2.Float2, 0, 1);
        builder.AddVertexAttribute("data_CoordsLow", 0, Direction2.Float2, 1, 1);
        builder.AddVertexAttribute("data_LevelOfDetail", 0, Direction2.Float2, 2, 1);
        builder.AddVertexAttribute("data_MaterialIds", 0, Direction2.UByte4N, 1, 1);
        builder.AddVertexAttribute("data_MaterialWeights", 0, Direction2.UByte4N, 2, 1);
        builder.AddVertexAttribute("data_Normal", 0, Direction2.Short4N, 0, 1);
        builder.AddVertexAttribute("data_NormalBase", 0, Direction2.Short4N, 1, 1);
        builder.AddVertexAttribute("data_Position", 0, Direction2.Float3, 0, 1);
        builder.AddVertexAttribute("data_PositionDelta", 0, Direction2.Float3, 1, 1);
        builder.AddConstantBuffer("CB_Camera_Static");
        builder.AddConstantBuffer("CB_Decal_Dynamic");
        builder.AddConstantBuffer("CB_Decal_Volatile");
        builder.AddConstantBuffer("CB_Lighting_Dynamic");
        builder.AddConstantBuffer("CB_Lighting_Static");
        builder.AddConstantBuffer("CB_Material_Dynamic");
        builder.AddConstantBuffer("CB_Material_Static");
        builder.AddConstantBuffer("CB_Material_Volatile1");
        builder.AddConstantBuffer("CB_Material_Volatile2");
        builder.AddConstantBuffer("CB_Shadow_Static");
        builder.AddConstantBuffer("CB_Terrain_Dynamic");
        builder.AddConstantBuffer("CB_Terrain_Static");
        builder.AddConstantBuffer("CB_Texture_Static");
        builder.AddConstantBuffer("CB_Texture_Volatile");
        builder.AddSampler("g_decal", null);
        builder.AddSampler("g_displacement", null);
        builder.AddSampler("g_environment", null);
        builder.AddSampler("g_material", null);
        builder.AddSampler("g_shadowMap", null);
        builder.AddSampler("g_tileTexture", null);
    }
    public override FieldFlags GetView(int pass)
    {
        bool decal = pass == 1;
        bool highlight = pass == 2;
        bool materialAdd = pass == 3;
        bool shadow = pass == 5;
        bool wireframe = pass == 7;
        // Every pass starts with depth testing; the steps below add color write, culling,
        // wireframe and depth compare per pass.
        FieldFlags flags = FieldFlags.DepthTest;
        if (!shadow)
        {
            flags |= FieldFlags.ColorWrite;
        }
        // Decal and shadow passes draw both faces; all other passes, including 8 and 9, cull back
        // faces.
        if (decal | shadow)
        {
            flags |= FieldFlags.CullNone;
        }
        else
        {
            flags |= FieldFlags.CullBack;
        }
        if (wireframe)
        {
            flags |= FieldFlags.Wireframe;
        }
        // Less-or-equal lets decal, highlight and additive material passes draw over surfaces
        // already at the same depth; pass 4 keeps the default compare and gets only depth test,
        // color write and back-face culling.
        if (decal | highlight | materialAdd)
        {
            flags |= FieldFlags.DepthLessEqual;
        }
        return flags;
    }
    public override MaskFlags GetNamedView(string name)
    {
        // Decal, shadow map and tile texture are clamped and displacement and material wrap, all
        // with mipmaps and linear filtering, while the environment map has no mipmaps.
        if (name == "g_decal")
        {
            return MaskFlags.Mipmap | MaskFlags.Linear | MaskFlags.ClampU | MaskFlags.ClampV;
        }
        if (name == "g_displacement")
        {
            return MaskFlags.Mipmap | MaskFlags.Linear | MaskFlags.WrapU | MaskFlags.WrapV;
        }
        if (name == "g_environment")
        {
            return MaskFlags.Linear | MaskFlags.WrapU | MaskFlags.WrapV;
        }
        if (name == "g_shadowMap")
        {
            return MaskFlags.Mipmap | MaskFlags.Linear | MaskFlags.ClampU | MaskFlags.ClampV;
        }
        if (name == "g_material")
        {
            return MaskFlags.Mipmap | MaskFlags.Linear | MaskFlags.WrapU | MaskFlags.WrapV;
        }
        if (name == "g_tileTexture")
        {
            return MaskFlags.Mipmap | MaskFlags.Linear | MaskFlags.ClampU | MaskFlags.ClampV;
        }
        return base.GetNamedView(name);
    }
    public override string DescribeSlot(int pass)
    {
        // Names match the pass numbers used in DescribeShaders and GetView.
        switch (pass)
        {
        case 0:
            return "Color";
        case 1:
            return "Decal";
        case 2:
            return "Highlight";
        case 3:
            return "Material(Add)";
        case 4:
            return "Material(Blend)";
        case 5:
            return "Shadow";
        case 6:
            return "TextureAtlas";
        case 7:
            return "Wireframe";
        case 8:
            return "SectorList";
        case 9:
            return "TerminalTriangle";
        default:
            return base.DescribeSlot(pass);
        }
    }
}
