using Xunit;

public class RenderingTests
{
    [Fact]
    public void ColorTexture_EntersAsAUniformImageAndUploadsAsTexels()
    {
        long color = PackedColor.FromBytes(200, 100, 50);
        IScopeNode texture = TextureSource.FromPackedColor(color);
        ColorBuffer image = texture.Enter();
        Assert.Equal(4, image.Width4);
        Assert.Equal(color, image.GetPixel(3, 3));
        SampleLevel texels = texture.CreateTextureBuffer();
        ColorBuffer back = ColorBuffer.Create(texels.Width, texels.Height);
        texels.WriteRegion(back);
        Assert.Equal(100, PackedColor.GetGreen8(back.GetPixel(2, 1)));
        Assert.True(texture.Equals(TextureSource.FromPackedColor(color)));
        Assert.False(texture.Equals(TextureSource.FromPackedColor(color, false)));
    }

    [Fact]
    public void PrimitiveRange_StripsKeepTheirWindingAndOnlyAdjacentListsMerge()
    {
        Edge[] triangles = PrimitiveRange.TriangleStrip(0, 4).GetTriangles(null);
        Assert.Equal(new Edge(0, 1, 2), triangles[0]);
        Assert.Equal(new Edge(3, 2, 1), triangles[1]);
        Edge[] indexed = PrimitiveRange.IndexedTriangles(3, 3).GetTriangles(new[] { 9, 9, 9, 4, 5, 6 });
        Assert.Equal(new Edge(4, 5, 6), Assert.Single(indexed));
        PrimitiveRange merged = PrimitiveRange.Lines(0, 4).MergeWith(PrimitiveRange.Lines(4, 2));
        Assert.Equal(6, merged.Count);
        Assert.Equal(PrimitiveRange.Empty, PrimitiveRange.Lines(0, 4).MergeWith(PrimitiveRange.Lines(5, 2)));
        Assert.Equal(PrimitiveRange.Empty, PrimitiveRange.TriangleStrip(0, 4).MergeWith(PrimitiveRange.TriangleStrip(4, 4)));
    }

    [Fact]
    public void RenderingUtil_SizesMipChainsAndPrimitiveCounts()
    {
        Assert.Equal(9, RenderingUtil.ComputeMipCount(256, 100, 0));
        Assert.Equal(4, RenderingUtil.ComputeMipCount(256, 100, 4));
        Assert.Equal(9, RenderingUtil.ComputeMipCount(256, 100, 20));
        // 4x4 RGBA8: 64 + 16 + 4 bytes.
        Assert.Equal(84, RenderingUtil.ComputeBlockCount(4, 4, 32));
        Assert.Equal(2, RenderingUtil.ComputePrimitiveCount(LayoutMode.TriangleStrip, 4));
        Assert.Equal(3, RenderingUtil.ComputePrimitiveCount(LayoutMode.LineList, 7));
        Size2 size = RenderingUtil.ClampTextureSize(3000, 300, 2048, false, true);
        Assert.Equal((2048, 512), (size.Width, size.Height));
        Assert.Equal(64, new Multisample(500).count);
        Assert.Equal(1, new Multisample(0).count);
    }

    [Fact]
    public void Tetrahedron_CubeSplitsIntoFiveSharingTheCubeEdgesAndFaces()
    {
        Deque<Tetrahedron> tetrahedra = new Deque<Tetrahedron>(5);
        Tetrahedron.AddCubeTetrahedra(tetrahedra, 0, 1, 2, 3, 4, 5, 6, 7);
        Assert.Equal(5, tetrahedra.Count);
        ArrayList<Size2> edges = new ArrayList<Size2>(12);
        ArrayList<Edge> faces = new ArrayList<Edge>(12);
        for (int i = 0; i < tetrahedra.Count; i++)
        {
            tetrahedra[i].AddEdges(edges);
            tetrahedra[i].AddEdges(faces);
        }
        Assert.Equal(12, edges.Count);
        Assert.Equal(12, faces.Count);
        Assert.Equal(new Size2(0, 1), edges.GetAt(0));
    }

    [Fact]
    public void DrawCall_MergesOnlyMatchingCallsAndValidatesItsBatch()
    {
        DrawCall a = new DrawCall(null, PrimitiveRange.Lines(0, 4)), b = new DrawCall(null, PrimitiveRange.Lines(4, 2));
        Assert.Equal(6, a.Intersect(b).Batch.Count);
        Assert.Null(a.Intersect(new DrawCall(null, PrimitiveRange.Lines(4, 2), null, ViewFlags.FrontFaces, 1)));
        Assert.Null(a.Intersect(new DrawCall(null, PrimitiveRange.Lines(8, 2))));
        ErrorCollector errors = new ErrorCollector();
        new DrawCall(null, PrimitiveRange.Empty).Validate(errors);
        Assert.True(errors.HasErrors);
    }

    [Fact]
    public void CameraState_OrientsOrthonormallyAndRejectsDegenerateTargets()
    {
        CameraState2 camera = new CameraState2();
        camera.Position = new Vector3(0, 0, 5);
        Assert.True(camera.SetOrientation(Vector3.Zero, new Vector3(0, 1, 1)));
        Assert.Equal(-1.0, camera.Forward.Z, 9);
        Assert.Equal(1.0, camera.Up.Y, 9);
        Assert.Equal(1.0, System.Math.Abs(camera.Right.X), 9);
        int version = camera.Version;
        Assert.False(camera.SetOrientation(camera.Position, Vector3.Zero));
        Assert.False(camera.SetOrientation(Vector3.Zero, new Vector3(0, 0, 1)));
        Assert.Equal(version, camera.Version);
        camera.Translate(2);
        Assert.Equal(3.0, camera.Position.Z, 9);
        Vector3 target = camera.CreateViewMatrix().TransformPoint(Vector3.Zero);
        Assert.Equal((0.0, 0.0, 3.0), (System.Math.Round(target.X, 9), System.Math.Round(target.Y, 9), System.Math.Round(System.Math.Abs(target.Z), 9)));
        camera.Zoom = 0.5;
        Assert.Equal(1.0, camera.Zoom);
    }

    [Fact]
    public void RenderQueue_IdsAreOneBasedAndEmptyOrInvalidCommandsAreDropped()
    {
        RenderQueue queue = new RenderQueue();
        Assert.Equal(0, queue.Enqueue(null, Rect.Empty));
        Assert.Equal(0, queue.Enqueue(null, Rect.Create(0, 0, 4, 4), default(Vector2f), float.NaN));
        int id = queue.Enqueue(null, Rect.Create(1, 2, 4, 4), default(Vector2f), 1f, 3);
        Assert.Equal(1, id);
        Assert.Equal(3, queue.GetCommand(id).Layer);
        Assert.Equal(-1, queue.GetLineIndex(id));
        // Without a size there is no coverage, so everything is visible.
        Assert.True(queue.IsVisible(Rect.Create(0, 0, 8, 8)));
    }

    [Fact]
    public void RotationEffect_IntegratesAngularVelocityIntoTheRotation()
    {
        Mesh particles = new Mesh(2);
        RotationEffect effect = new RotationEffect();
        effect.Bind(particles);
        float[] rotation = particles.GetFloats(ParticleBuffer.RotationChannel), spin = particles.GetFloats(ParticleBuffer.AngularVelocityChannel);
        rotation[3] = rotation[7] = 1;
        spin[2] = (float)System.Math.PI;
        effect.SetTimeStep(0.5f);
        effect.ProcessRange(0, 2);
        // A quarter turn about Z for the first particle; the second does not spin.
        Assert.Equal(System.Math.Sqrt(0.5), System.Math.Abs(rotation[2]), 5);
        Assert.Equal(System.Math.Sqrt(0.5), System.Math.Abs(rotation[3]), 5);
        Assert.Equal(1.0, rotation[7], 6);
    }

    [Fact]
    public void InvertTexture_InvertsTheChosenChannelsAndCancelsOut()
    {
        IScopeNode source = TextureSource.FromPackedColor(PackedColor.FromChannels(1000, 2000, 3000, 65535));
        IScopeNode inverted = new InvertTexture(source, 1 | 4);
        long pixel = inverted.Enter().GetPixel(2, 2);
        Assert.Equal((64535, 2000, 62535), (PackedColor.GetRed16(pixel), PackedColor.GetGreen16(pixel), PackedColor.GetBlue16(pixel)));
        Assert.Same(source, inverted.GetChild(5));
        Assert.Same(inverted, inverted.GetChild(0));
        Assert.True(inverted.GetChild(1).Equals(new InvertTexture(source, 4)));
    }

    [Fact]
    public void Multisample_ClampsTheCountAndRoundTripsThroughItsSchema()
    {
        Assert.Equal(1, new Multisample(0).count);
        Assert.Equal("8xMSAA", Multisample.Balanced.ToString());
        Assert.Equal(Multisample.Max, Multisample.Registry.FromValue(Multisample.Registry.ToConfig(new Multisample(100))));
    }

    [Fact]
    public void TextureSource_PatternsAndChannelRemapping()
    {
        ColorBuffer checker = TextureSource.CheckerPattern.Enter();
        Assert.Equal(128, checker.Width4);
        Assert.NotEqual(checker.GetPixel(40, 40), checker.GetPixel(72, 40));
        Assert.Equal(512, TextureSource.GradientPattern.Enter().Width4);
        IScopeNode source = TextureSource.FromPackedColor(PackedColor.FromChannels(1000, 2000, 3000, 65535));
        Assert.Same(source, TextureSource.Swizzle(source));
        // Red and green swap, blue is inverted and alpha forced to one, all from the original pixel.
        long pixel = TextureSource.Swizzle(source, 2, 1, -3, 5).Enter().GetPixel(1, 1);
        Assert.Equal((2000, 1000, 62535, 65535), (PackedColor.GetRed16(pixel), PackedColor.GetGreen16(pixel), PackedColor.GetBlue16(pixel), PackedColor.GetAlpha16(pixel)));
    }

    [Fact]
    public void NormalMapper_FlatGreyGivesNormalsStraightUp()
    {
        long normal = NormalMapper.Create(TextureSource.MidGray, 1.0).Enter().GetPixel(1, 1);
        Assert.Equal((32768, 32768, 65535), (PackedColor.GetRed16(normal), PackedColor.GetGreen16(normal), PackedColor.GetBlue16(normal)));
    }

    [Fact]
    public void SkyViewport_ProjectsPointsToPixelsAndDepthBackToDistance()
    {
        SkyViewport view = new SkyViewport();
        view.Width = 200;
        view.Height = 100;
        view.State.Position = new Vector3(0, 0, 5);
        Assert.True(view.State.SetOrientation(Vector3.Zero, new Vector3(0, 1, 0)));
        Assert.Equal((100f, 50f), (view.ProjectPoint(0, 0, 0).X, view.ProjectPoint(0, 0, 0).Y));
        // A new camera sees 60 degrees vertically: one unit up at distance 5 is 50 / (5 tan 30) pixels up.
        Assert.Equal(50 - 50 / (5 * System.Math.Tan(System.Math.PI / 6)), view.ProjectPoint(0, 1, 0).Y, 3);
        Assert.True(view.ProjectPoint(0, 0, 10).Equals(Vector2f.Empty));
        Assert.Equal(5.0, view.ToLinear(view.ProjectWithDepth(0, 0, 0).Z), 2);
    }

    [Fact]
    public void MaterialParameters_ClampAssignResetAndCloneWithTheMaterial()
    {
        Material material = Material.FromPackedColor(PackedColor.FromBytes(200, 100, 50), 2f);
        MaterialParameter<float> roughness = material.Roughness;
        roughness.Value = 2f;
        roughness.Mode = 5;
        roughness.Texture = TextureSource.White;
        Assert.Equal((1f, 3), (roughness.Value, roughness.Mode));
        // Normal maps have no channel to choose: their mode stays as it is.
        material.Normal.Mode = 2;
        Assert.NotEqual(2, material.Normal.Mode);
        Material copy = material.Clone();
        Assert.True(copy.Roughness.Equals(roughness));
        Assert.Equal(2f, copy.LineThickness);
        roughness.Assign(0.5f);
        Assert.True(roughness.IsDefault(true, false));
        Assert.False(roughness.IsDefault());
        Assert.False(copy.Roughness.Equals(roughness));
        roughness.ResetToDefault();
        Assert.True(roughness.IsDefault());
    }

    [Fact]
    public void ParticleBuffer_StepsItsRingThroughTheLookupCurvesWrappingPastTheEnd()
    {
        IVectorLike size = CurveBase.Create(Kind.Linear).Add(1).Add(3);
        ParticleBuffer buffer = new ParticleBuffer(4, 0.25, new LookupEffect(null, size, null));
        float[] age = buffer.Layout.GetFloats(ParticleBuffer.AgeChannel), sizes = buffer.Layout.GetFloats(ParticleBuffer.SizeChannel);
        for (int i = 0; i < 4; i++)
        {
            age[2 * i] = 0.5f;
            age[2 * i + 1] = 1f;
        }
        // Two particles from slot 3 wrap to slot 0; half their life gives the curve's middle.
        buffer.WriteWrapped(3, 2);
        Assert.Equal(new[] { 2f, 0f, 0f, 2f }, sizes);
        Assert.Null(buffer.Layout.GetInts(ParticleBuffer.ColorChannel));
        Assert.False(buffer.Contains(0.5f));
        Assert.Equal(0.5, buffer.Elapsed);
        buffer.Dispose();
    }

    [Fact]
    public void MapController_UpdateStepReportsChangedNodesAndRemovesGroupsWithTheirChildren()
    {
        MapController map = new MapController(null, null, null, null, null, null, null);
        GroupNode group = new GroupNode(), child = new GroupNode();
        group.Load(child);
        map.Load(group);
        // Attaching the group loads its child into the map as well.
        Assert.Equal(2, map.Layers.Length);
        Assert.False(map.Contains(0.1f));
        child.NotifyChanged();
        Assert.True(map.Contains(0.1f));
        Assert.False(map.Contains(0.1f));
        Assert.Equal(-1, map.IndexOfName("ground"));
        map.Save(group);
        Assert.Equal(0, map.Layers.Length);
        map.Dispose();
    }

    [Fact]
    public void AtmosphereProjection_ShowsTheSunOnItsSkyAndTurnsWithAnOffset()
    {
        long blue = PackedColor.FromBytes(0, 0, 255), white = PackedColor.FromBytes(255, 255, 255);
        AtmosphereProjection sky = new AtmosphereProjection();
        sky.SkyColor = sky.SunSkyColor = blue;
        sky.SunColor = white;
        sky.SunGlow = 4;
        OffsetProjection turned = new OffsetProjection(sky);
        // The sun 30 degrees up at azimuth 90: the inner sky keeps it at 0 and the offset turns it.
        turned.Configure(30, 90, 1);
        turned.Snapshot();
        Assert.Equal((30.0, 90.0), (turned.Left, turned.Top));
        Assert.Equal(white, turned.SamplePixel(30.1, 90));
        Assert.Equal(blue, turned.SamplePixel(60, -90));
        Assert.Equal(white, sky.SamplePixel(30.1, 0));
    }

    [Fact]
    public void CascadedShadowMap_SplitsTheCastersDepthIntoThreeOverlappingFittedCascades()
    {
        CascadedShadowMap shadows = new CascadedShadowMap(1024, 0.5);
        shadows.Target = new ViewFrame { AxisX = new Vector3(0, 0, 1) };
        shadows.ProjectionInfo = new CameraSettings { EffectiveFov = 60 };
        shadows.LightDirection = new Vector3(0, -1, 0);
        shadows.Range = Interval.Create(1, 100);
        // One slab of casters from 1 to 100 ahead of the view, gathered by the visitor.
        Vector3[] c = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            c[i] = new Vector3((i & 1) != 0 ? 10 : -10, (i & 2) != 0 ? 1 : -1, (i & 4) != 0 ? 100 : 1);
        }
        VisitorAction casters = (cursor, mesher) => mesher.AddCube(c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7]);
        // The splits are averaged over the last 100 ms: a second frame after that stands alone.
        shadows.Update(casters);
        System.Threading.Thread.Sleep(150);
        shadows.Update(casters);
        Assert.Equal((3, 2), (shadows.Count, shadows.GetCascade(2).Index));
        // IsValid tells of an empty cascade: the far one holds most of the casters.
        Assert.False(shadows.GetCascade(2).IsValid);
        Assert.True(shadows.GetCascade(2).MaxDepth > 0);
        Assert.Equal(1.0, shadows.RangeOf(0).Min, 6);
        Assert.True(shadows.RangeOf(0).Min < shadows.RangeOf(1).Min && shadows.RangeOf(1).Min < shadows.RangeOf(2).Min);
        // Neighbouring cascades overlap, and the last one ends where the casters do.
        Assert.True(shadows.RangeOf(0).Max > shadows.RangeOf(1).Min && shadows.RangeOf(1).Max > shadows.RangeOf(2).Min);
        Assert.Equal(100.0, shadows.RangeOf(2).Max, 6);
    }
}
