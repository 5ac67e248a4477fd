/// <summary>
/// Owns the render targets for a cascaded shadow map: one depth target, one color target per
/// cascade and one blur target, each resolution × resolution. For each cascade, Begin either clears
/// and presents the cascade's target straight away (when the cascade is empty) or binds the shared
/// depth target and leaves that state pushed. Render then pops the state and blurs in two passes:
/// depth target to blur target with a horizontal step, then blur target to the cascade target with
/// a vertical step. SetParameters writes each cascade's texture, encoded view matrix and the split
/// blend ramps into the render options, and BindParameters writes placeholder values instead.
/// </summary>
internal sealed class ShadowMappingResource : ResourceBase
{
    [Borrowed]
    private IGridSlice slice;

    private IElementNode graphics;

    [Borrowed]
    private IContainerNode[] cascadeTargets;

    [Borrowed]
    private IContainerNode blurTarget;

    [Borrowed]
    private IContainerNode depthTarget;

    private readonly int resolution;

    public override ValueKind Usage {
        get {
            return ValueKind.Texture;
        }
    }

    /// <summary>
    /// Total memory of the depth target, the blur target and all cascade targets.
    /// </summary>
    public override long ByteSize {
        get {
            return blurTarget.ByteSize + depthTarget.ByteSize + ArrayMath<IContainerNode>.Sum(cascadeTargets);
        }
    }

    public ShadowMappingResource(CascadedShadowMap map, IElementNode graphics)
    {
        try {
            this.graphics = graphics;
            cascadeTargets = new IContainerNode[map.CascadeCount];
            resolution = map.Resolution;
            depthTarget = graphics.CreateTarget(resolution, resolution, SurfaceFlags.DepthTarget, -65536L, 1f, 0);
            for (int i = 0; i < cascadeTargets.Length; i++) {
                cascadeTargets[i] = graphics.CreateTarget(resolution, resolution, SurfaceFlags.ColorTarget, -65536L, 1f, 0);
            }
            blurTarget = graphics.CreateTarget(resolution, resolution, SurfaceFlags.ColorTarget, 0L, 1f, 0);
        } catch (System.Exception) {
            // Releases whatever targets were created before the failure, then rethrows the
            // original exception.
            Dispose();
            throw;
        }
    }

    public static void BindParameters(IResourceSet resources, RenderOptions options)
    {
        for (int i = 0; i < options.Cascades.Count; i++) {
            CascadeParameters parameters = options.Cascades.Get(i);
            // Every cascade gets the same texture built from one packed color, together with a
            // 16-value transform that is zero except for its last entry.
            parameters.Texture = (IGridSlice)resources.GetOrCreate(TextureSource.FromPackedColor(-65536L, true), null);
            parameters.Transform = new BlendMode(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 1f);
        }
        options.SplitBlend = FloatVector4.Zero;
        options.DepthRange = 0f;
    }

    public void SetParameters(CascadedShadowMap map, RenderOptions options)
    {
        Point2 firstBlend, secondBlend;
        for (int i = 0; i < options.Cascades.Count; i++) {
            CascadeParameters parameters = options.Cascades.Get(i);
            parameters.Texture = GetCascadeView(i);
            parameters.Transform = MatrixCodec.Encode(map.GetCascade(i).ViewMatrix);
        }
        int count = cascadeTargets.Length;
        // The first ramp is 0 where cascade 1 starts and 1 where cascade 0 ends, covering their
        // overlap. For an overlap of [1.75, 2.25] it rises by 2 per unit of depth.
        if (count >= 2) {
            double start = map.GetCascade(1).SplitRange.Min;
            double end = map.GetCascade(0).SplitRange.Max;
            firstBlend = MathUtil.LinearCoefficients(start, 0d, end, 1d);
        } else {
            firstBlend = Point2.Zero;
        }
        // The second ramp covers the overlap between cascades 1 and 2 in the same way. With fewer
        // cascades both of its coefficients are zero.
        if (count >= 3) {
            double start = map.GetCascade(2).SplitRange.Min;
            double end = map.GetCascade(1).SplitRange.Max;
            secondBlend = MathUtil.LinearCoefficients(start, 0d, end, 1d);
        } else {
            secondBlend = Point2.Zero;
        }
        options.SplitBlend = new FloatVector4((float)firstBlend.X, (float)firstBlend.Y, (float)secondBlend.X, (float)secondBlend.Y);
        options.DepthRange = map.DepthRange;
    }

    public IGridSlice GetCascadeView(int index)
    {
        return cascadeTargets[index].View;
    }

    public bool Begin(ShadowCascade cascade)
    {
        if (cascade == null) {
            return false;
        }
        // IsValid is true when the cascade is empty.
        bool empty = cascade.IsValid;
        graphics.PushState();
        GraphicsContextExtensions.Use(graphics, empty ? cascadeTargets[cascade.Index] : depthTarget);
        graphics.Clear(PaintFlags.Color | PaintFlags.Depth, -65536L, 1f, 0);
        // An empty cascade gets a cleared target that is presented at once. Returning false tells
        // the caller to skip Render, because no state is left pushed.
        if (empty) {
            graphics.PopState();
            cascadeTargets[cascade.Index].Present();
            return false;
        }
        // The depth target is still bound with the pushed state, which Render pops after the
        // caller has drawn into it.
        return true;
    }

    public void Render(PostFilter filter, int index)
    {
        // Pops the state pushed by Begin, so Render must follow only a Begin that returned true.
        graphics.PopState();
        depthTarget.Present();
        FullScreenQuad quad;
        // Without a quad the blur is skipped, and the cascade target is still presented at the
        // end.
        if ((quad = (FullScreenQuad)graphics.Resources.GetOrCreate(FullScreenQuad.Factory, null)) != null) {
            IGridSlice view = depthTarget.View;
            ProcessEffect effect = filter.Effect;
            effect.Input = view;
            effect.InputSecond = null;
            // First pass: a horizontal step of one texel, based on the depth view's size.
            effect.Offset = new Vector2f(1f / view.OffsetZ, 0f);
            filter.Begin();
            try {
                filter.SelectPass(0);
                graphics.PushState();
                GraphicsContextExtensions.Use(graphics, blurTarget);
                quad.Draw();
                // The cascade target is bound before the blur target is presented, so the second
                // pass draws into the cascade.
                GraphicsContextExtensions.Use(graphics, cascadeTargets[index]);
                blurTarget.Present();
                view = blurTarget.View;
                effect.Input = view;
                // Second pass: a vertical step of one texel over the blurred image.
                effect.Offset = new Vector2f(0f, 1f / view.OffsetY);
                filter.Refresh();
                quad.Draw();
                graphics.PopState();
            } finally {
                // The filter is ended even if a draw throws.
                filter.End();
            }
        }
        cascadeTargets[index].Present();
    }

    protected override string DebugName {
        get {
            return "ShadowMappingResource";
        }
    }

    protected override void ReleaseResources()
    {
        // Each target is checked for null so that a constructor that failed partway can still
        // release what it created.
        if (depthTarget != null) {
            depthTarget.Dispose();
            depthTarget = null;
        }
        if (cascadeTargets != null) {
            DisposableHelper<IContainerNode>.DisposeArray(cascadeTargets);
            cascadeTargets = null;
        }
        if (blurTarget != null) {
            blurTarget.Dispose();
            blurTarget = null;
        }
        if (slice != null) {
            slice.Dispose();
            slice = null;
        }
        graphics = null;
        base.ReleaseResources();
    }
}
