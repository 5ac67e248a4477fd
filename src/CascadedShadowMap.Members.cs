/// <summary>The shadow map's settings under the names of the interfaces it offers to the renderer.</summary>
internal sealed partial class CascadedShadowMap
{
    ViewFrame IHasPrimary.Primary
    {
        get { return Target; }
        set { Target = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return ProjectionInfo; }
        set { ProjectionInfo = value; }
    }

    float IFilter.Single
    {
        get { return ShadowBias; }
        set { ShadowBias = value; }
    }

    float IFloatScalar.Ratio
    {
        get { return ShadowSoftness; }
        set { ShadowSoftness = value; }
    }

    bool IFlagA.IsArmed
    {
        get { return Stabilized; }
        set { Stabilized = value; }
    }
}

/// <summary>The names the terrain view uses for the shadow map's settings.</summary>
internal sealed partial class CascadedShadowMap
{
    /// <summary>
    /// Three cascades of <paramref name="resolution"/> texels a side; neighbouring cascades blend over
    /// <paramref name="overlap"/> of the smaller slice. The casters are gathered into the first cascade's vertex set.
    /// </summary>
    public CascadedShadowMap(int resolution, double overlap)
    {
        this.resolution = resolution;
        this.overlap = overlap;
        cascades = new ShadowCascade[] { new ShadowCascade(0), new ShadowCascade(1), new ShadowCascade(2) };
        marks = new MeshMarks();
        vertexUpdater = new VertexUpdater(cascades[0].lightData);
        firstSplit = new RollingAverage();
        secondSplit = new RollingAverage();
        thirdSplit = new RollingAverage();
        lastSplit = new RollingAverage();
        cullRange = Interval.Empty;
    }

    public int Count => CascadeCount;

    /// <summary>The padding around shadow casters (ShadowBias).</summary>
    public float Margin
    {
        get { return ShadowBias; }
        set { ShadowBias = value; }
    }

    /// <summary>The planes of the view the cascades cover.</summary>
    public ICursor Frustum => Target.Frustum;

    /// <summary>The marks of the terrain nodes the cascades cover (Camera).</summary>
    public MeshMarks Culling => Camera;

    public Vector3 LightDirection
    {
        set { LightRotation = value; }
    }

    /// <summary>The depth range the splits are placed in (CullRange).</summary>
    public Interval Range
    {
        set { CullRange = value; }
    }

    public Interval RangeOf(int index) => GetSplitRange(index);
}
