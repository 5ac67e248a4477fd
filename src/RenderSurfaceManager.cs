/// <summary>
/// The per-pass draw state of a render pass: the shadow options, the selected shadow cascade and
/// the stage last committed to the device.
/// </summary>
internal partial class RenderSurfaceManager : DisposableBase
{
    private IElementNode device;

    private RenderOptions options;

    private readonly ShadowSelection shadows = new ShadowSelection();

    private bool active;

    private bool dirty = true;

    private int committedStage = -1;

    private int committedTarget = -1;

    public RenderSurfaceManager(IElementNode device, RenderOptions options)
    {
        this.device = device;
        this.options = options ?? new RenderOptions();
    }

    public IElementNode Device => device;

    public RenderOptions Options
    {
        get { return options; }
        set { options = value ?? new RenderOptions(); }
    }

    public ShadowCasterToggle State { get; set; }

    public ShadowSelection Shadows => shadows;

    public bool IsActive => active;

    public int CommittedStage => committedStage;

    public int CommittedTarget => committedTarget;

    /// <summary>Starts a run of draws; the next Commit goes out even if the stage is unchanged.</summary>
    public void Begin()
    {
        active = true;
        dirty = true;
    }

    /// <summary>Forces the next Commit to go out.</summary>
    public void Invalidate()
    {
        dirty = true;
    }

    /// <summary>Commits the draws of a stage to a target (0 the device, 1 the off-screen target); a repeat of the last commit is skipped.</summary>
    public void Commit(int stage, int target)
    {
        if (!dirty && stage == committedStage && target == committedTarget)
        {
            return;
        }
        if (device != null)
        {
            device.Flush();
        }
        committedStage = stage;
        committedTarget = target;
        dirty = false;
    }

    public void End()
    {
        active = false;
        State = ShadowCasterToggle.Off;
        shadows.Select(null, -1);
        dirty = true;
    }

    protected override void ReleaseResources()
    {
        device = null;
        shadows.Select(null, -1);
        base.ReleaseResources();
    }

    /// <summary>The shadow map and cascade being rendered.</summary>
    internal sealed class ShadowSelection
    {
        public CascadedShadowMap Map { get; private set; }

        public int Cascade { get; private set; } = -1;

        public void Select(CascadedShadowMap map, int cascade)
        {
            Map = map;
            Cascade = cascade;
        }
    }
}
