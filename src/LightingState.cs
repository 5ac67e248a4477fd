/// <summary>
/// The lighting block of the effects: the environment map with its direction, scale and mip levels,
/// the colour scale, and the terrain's lighting range, shadow switch, transform and elevation. Each
/// value has its own dirty flag (1, 2, 4, ... 512 in declaration order). BindBuffer option bit 0
/// binds the environment values only.
/// </summary>
internal sealed partial class LightingState : GraphicsObject2
{
    private IRasterNode environmentTexture;

    private int environmentTextureSlot = -1;

    private Vector32 environmentDirection;

    private int environmentDirectionSlot = -1;

    private float environmentScale;

    private int environmentScaleSlot = -1;

    private Vector32 environmentLevels;

    private int environmentLevelsSlot = -1;

    private bool environmentFiltered;

    private int environmentFilteredSlot = -1;

    private FloatVector4 colorScale;

    private int colorScaleSlot = -1;

    private float range;

    private int rangeSlot = -1;

    private int receiveShadows;

    private int receiveShadowsSlot = -1;

    private AffineMatrix transform;

    private int transformSlot = -1;

    private float elevation;

    private int elevationSlot = -1;

    public LightingState() : base("Lighting")
    {
        colorScale = new FloatVector4(1f, 1f, 1f, 1f);
    }

    public IRasterNode EnvironmentTexture
    {
        get
        {
            return environmentTexture;
        }
        set
        {
            if (environmentTexture != value)
            {
                environmentTexture = value;
                SetFlag(1L);
            }
        }
    }

    public Vector32 EnvironmentDirection
    {
        get
        {
            return environmentDirection;
        }
        set
        {
            if (!environmentDirection.Equals(value))
            {
                environmentDirection = value;
                SetFlag(2L);
            }
        }
    }

    public float EnvironmentScale
    {
        get
        {
            return environmentScale;
        }
        set
        {
            if (environmentScale != value)
            {
                environmentScale = value;
                SetFlag(4L);
            }
        }
    }

    public Vector32 EnvironmentLevels
    {
        get
        {
            return environmentLevels;
        }
        set
        {
            if (!environmentLevels.Equals(value))
            {
                environmentLevels = value;
                SetFlag(8L);
            }
        }
    }

    public bool EnvironmentFiltered
    {
        get
        {
            return environmentFiltered;
        }
        set
        {
            if (environmentFiltered != value)
            {
                environmentFiltered = value;
                SetFlag(16L);
            }
        }
    }

    public FloatVector4 ColorScale
    {
        get
        {
            return colorScale;
        }
        set
        {
            if (!colorScale.Equals(value))
            {
                colorScale = value;
                SetFlag(32L);
            }
        }
    }

    public float Range
    {
        get
        {
            return range;
        }
        set
        {
            if (range != value)
            {
                range = value;
                SetFlag(64L);
            }
        }
    }

    public int ReceiveShadows
    {
        get
        {
            return receiveShadows;
        }
        set
        {
            if (receiveShadows != value)
            {
                receiveShadows = value;
                SetFlag(128L);
            }
        }
    }

    public AffineMatrix Transform
    {
        get
        {
            return transform;
        }
        set
        {
            if (!transform.Equals(value))
            {
                transform = value;
                SetFlag(256L);
            }
        }
    }

    public float Elevation
    {
        get
        {
            return elevation;
        }
        set
        {
            if (elevation != value)
            {
                elevation = value;
                SetFlag(512L);
            }
        }
    }

    public override void Upload(ITableSource table, bool force = false)
    {
        long flags = GetFlags();
        if (environmentTextureSlot >= 0 && (force || (flags & 1L) != 0L))
        {
            table.SetTexture(environmentTextureSlot, 0, environmentTexture);
        }
        if (environmentDirectionSlot >= 0 && (force || (flags & 2L) != 0L))
        {
            table.SetVector3(environmentDirectionSlot, 0, environmentDirection);
        }
        if (environmentScaleSlot >= 0 && (force || (flags & 4L) != 0L))
        {
            table.SetFloat(environmentScaleSlot, 0, environmentScale);
        }
        if (environmentLevelsSlot >= 0 && (force || (flags & 8L) != 0L))
        {
            table.SetVector3(environmentLevelsSlot, 0, environmentLevels);
        }
        if (environmentFilteredSlot >= 0 && (force || (flags & 16L) != 0L))
        {
            table.SetInt(environmentFilteredSlot, 0, environmentFiltered ? 1 : 0);
        }
        if (colorScaleSlot >= 0 && (force || (flags & 32L) != 0L))
        {
            table.SetVector4(colorScaleSlot, 0, colorScale);
        }
        if (rangeSlot >= 0 && (force || (flags & 64L) != 0L))
        {
            table.SetFloat(rangeSlot, 0, range);
        }
        if (receiveShadowsSlot >= 0 && (force || (flags & 128L) != 0L))
        {
            table.SetInt(receiveShadowsSlot, 0, receiveShadows);
        }
        if (transformSlot >= 0 && (force || (flags & 256L) != 0L))
        {
            table.SetAffine(transformSlot, 0, transform);
        }
        if (elevationSlot >= 0 && (force || (flags & 512L) != 0L))
        {
            table.SetFloat(elevationSlot, 0, elevation);
        }
    }

    public override void BindBuffer(ITableSource table, int options = 0)
    {
        environmentTextureSlot = table.AddSlot(LayerKind.Texture, "g_environment", 0);
        environmentDirectionSlot = table.AddSlot(LayerKind.Float3, "g_environmentDirection", 0);
        environmentScaleSlot = table.AddSlot(LayerKind.Float, "g_environmentScale", 0);
        environmentLevelsSlot = table.AddSlot(LayerKind.Float3, "g_environmentLevels", 0);
        environmentFilteredSlot = table.AddSlot(LayerKind.Int, "g_environmentFiltered", 0);
        if ((options & 1) != 0)
        {
            return;
        }
        colorScaleSlot = table.AddSlot(LayerKind.Float4, "g_colorScale", 0);
        rangeSlot = table.AddSlot(LayerKind.Float, "g_lightingRange", 0);
        receiveShadowsSlot = table.AddSlot(LayerKind.Int, "g_receiveShadows", 0);
        transformSlot = table.AddSlot(LayerKind.Affine, "g_lightingTransform", 0);
        elevationSlot = table.AddSlot(LayerKind.Float, "g_lightingElevation", 0);
    }

    public override void Release()
    {
        EnvironmentTexture = null;
    }
}
