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
        // A colour with a shared instance enters as that colour too.
        long shared = unchecked((long)0xFFFF0000FFFF0000L);
        Assert.Equal(shared, TextureSource.FromPackedColor(shared).Enter().GetPixel(3, 3));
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
        errors = new ErrorCollector();
        new DrawCall(null, PrimitiveRange.IndexedTriangles(0, 3), null, (ViewFlags)0).Validate(errors);
        Assert.Equal(2, errors.Count);
    }

    [Fact]
    public void DrawCall_ACallEqualThroughItsMaterialsTransparencyHashesTheSame()
    {
        // A half-transparent material adds Transparent to the flags, so the two calls are equal.
        Material glass = Material.FromPackedColor(PackedColor.FromFloats(1f, 1f, 1f, 0.5f));
        DrawCall plain = new DrawCall(null, PrimitiveRange.Lines(0, 4), glass), marked = new DrawCall(null, PrimitiveRange.Lines(0, 4), glass, ViewFlags.FrontFaces | ViewFlags.Transparent);
        Assert.True(plain.Equals(marked));
        Assert.Equal(plain.GetHashCode(), marked.GetHashCode());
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
    public void CameraState_RightPointsToTheScreenRight()
    {
        CameraState2 camera = new CameraState2();
        camera.Position = new Vector3(10, 0, 2);
        Assert.True(camera.SetOrientation(new Vector3(10, 10, 2), new Vector3(0, 0, 1)));
        Assert.Equal(1.0, camera.Right.X, 9);
        // A point right of the camera lands right of the view centre.
        Assert.True(camera.CreateViewMatrix().TransformPoint(new Vector3(11, 10, 2)).X > 0);
        camera.Translate(0, 1);
        Assert.Equal(11.0, camera.Position.X, 9);
    }

    [Fact]
    public void RenderingUtil_CountsPointListPrimitives()
    {
        Assert.Equal(9, RenderingUtil.ComputePrimitiveCount(PrimitiveRange.Points(0, 9).Topology, 9));
    }

    [Fact]
    public void RenderQueue_AnAreaAskedTwiceIsVisibleTheSecondTime()
    {
        RenderQueue queue = new RenderQueue { Size = new Size2(16, 16) };
        Assert.False(queue.IsVisible(Rect.Create(2, 2, 4, 4)));
        Assert.True(queue.IsVisible(Rect.Create(2, 2, 4, 4)));
    }

    [Fact]
    public void CubeFilter_SamplesEachFaceWhereFaceToCubePutsIt()
    {
        for (Orientation face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++)
        {
            CubeFilter filter = new CubeFilter(9);
            Edge point = CubemapMath.FaceToCube(2, 5, face, 8);
            filter.SetSampleAt(point.X, point.Y, point.Z, PackedColor.FromBytes(255, 0, 0));
            // The one red point among the four lattice points of the cell.
            Assert.Equal(0.25f, filter.SampleFace(2, 5, face, 8).R, 4);
        }
    }

    private sealed class Box : INode
    {
        public Size2 Size;

        public bool Animates { get; set; }

        public bool Interacts => false;

        public Size2 Measure(RenderContext context) => Size;

        public void Draw(RenderContext context, Rect bounds, bool tinted)
        {
        }
    }

    [Fact]
    public void StackVisual_MeasuresBothChildrenAndTheSpacing()
    {
        Box a = new Box { Size = new Size2(10, 4) }, b = new Box { Size = new Size2(6, 8) };
        Assert.Equal(new Size2(19, 8), new StackVisual(a, b, true, 3).Measure(null));
        Assert.Equal(new Size2(10, 15), new StackVisual(a, b, false, 3).Measure(null));
        Assert.True(new StackVisual(a, new Box { Animates = true }, false, 3).IsAnimated);
    }

    [Fact]
    public void GainEffect_DampsVelocityAndSpinPerUnitOfTime()
    {
        Mesh particles = new Mesh(1);
        particles.Require(ParticleBuffer.VelocityChannel);
        particles.Require(ParticleBuffer.AngularVelocityChannel);
        GainEffect effect = new GainEffect(new Point2(0.5, 0.25));
        effect.Bind(particles);
        particles.GetFloats(ParticleBuffer.VelocityChannel)[0] = 4;
        particles.GetFloats(ParticleBuffer.AngularVelocityChannel)[0] = 32;
        effect.SetTimeStep(2);
        effect.ProcessRange(0, 1);
        Assert.Equal(1f, particles.GetFloats(ParticleBuffer.VelocityChannel)[0], 4);
        Assert.Equal(2f, particles.GetFloats(ParticleBuffer.AngularVelocityChannel)[0], 4);
    }

    [Fact]
    public void TintEffect_AddsTheAccelerationOverTheStep()
    {
        Mesh particles = new Mesh(1);
        TintEffect effect = new TintEffect(new Vector3(0, 0, -10));
        effect.Bind(particles);
        effect.SetTimeStep(0.5f);
        effect.ProcessRange(0, 1);
        Assert.Equal(-5f, particles.GetFloats(ParticleBuffer.VelocityChannel)[2], 4);
    }

    [Fact]
    public void FalloffEffect_PullsTowardTheCentreAtTheSameRate()
    {
        Mesh particles = new Mesh(1);
        particles.Require(VertexAttribute.Position);
        FalloffEffect effect = new FalloffEffect(2, new Vector3(3, 4, 0));
        effect.Bind(particles);
        effect.SetTimeStep(0.5f);
        effect.ProcessRange(0, 1);
        float[] velocity = particles.GetFloats(ParticleBuffer.VelocityChannel);
        Assert.Equal((0.6f, 0.8f), ((float)System.Math.Round(velocity[0], 4), (float)System.Math.Round(velocity[1], 4)));
    }

    /// <summary>
    /// The device stand-in, made where the code makes a graphics context: by its settings'
    /// GetGraphicsContext. The config route (GraphicsResource.Registry) parses its field constraints
    /// with the licence-unlocked config grammar, so it stops at the licence here.
    /// </summary>
    private static StandInDevice Device(int width = 64, int height = 32, int memory = 0)
    {
        return (StandInDevice)new StandInGraphics(width, height, Multisample.Off, memory).GetGraphicsContext();
    }

    [Fact]
    public void RenderPass_RunsAFrameOnTheDeviceStandIn()
    {
        StandInDevice device = Device();
        Assert.Equal(new Size2(64, 32), device.Size);
        Assert.IsType<BadStateException>(Assert.ThrowsAny<System.Exception>(() => GraphicsResource.Registry).GetBaseException());
        RenderPass pass = new RenderPass((BlendMode3)0);
        pass.Begin(device.Context);
        Assert.Same(device, pass.Device);
        Assert.Same(device.Cache, pass.RenderTarget);
        pass.Begin();
        pass.Prepare();
        pass.Activate();
        pass.End();
        Assert.True(pass.RenderSurface.IsActive);
        Assert.Equal(1, pass.RenderSurface.CommittedStage);
        pass.Draw(null);
        pass.Deactivate();
        pass.End();
        // Without shadows or compositing the frame ends on the device itself, through no post filter.
        Assert.Equal((2, 0), (pass.RenderSurface.CommittedStage, pass.RenderSurface.CommittedTarget));
        Assert.False(pass.RenderSurface.IsActive);
        pass.Shutdown();
        Assert.Null(pass.Device);
    }
    [Fact]
    public void GeometryBatch_DrawsEachCommandFromItsVertexBufferOnTheDeviceStandIn()
    {
        StandInDevice device = Device();
        GeometryBatch batch = new GeometryBatch(device);
        batch.Begin();
        batch.StartCommand(LayoutMode.LineList);
        batch.AddPoint(new Vector3(0, 0, 0));
        batch.AddPoint(new Vector3(1, 2, 3));
        batch.FinishCommand();
        batch.StartCommand(LayoutMode.TriangleList);
        for (int i = 0; i < 3; i++)
            batch.AddPoint(new Vector3(i, 0, 0));
        batch.FinishCommand();
        batch.End();
        Assert.Equal(2, device.Draws.Count);
        Assert.Equal((LayoutMode.LineList, 0, 2), (device.Draws[0].Mode, device.Draws[0].Start, device.Draws[0].Count));
        Assert.Equal((LayoutMode.TriangleList, 2, 3), (device.Draws[1].Mode, device.Draws[1].Start, device.Draws[1].Count));
        // The second vertex's y, written through the mapped buffer.
        StandInVertexArray vertices = (StandInVertexArray)device.Draws[0].Group.Vertices;
        Assert.Equal(2f, System.BitConverter.Int32BitsToSingle(vertices.Memory.Bytes.GetInt32At(vertices.Layout.Stride + 4)));
        batch.Dispose();
        Assert.Equal(DisposeState.Disposed, vertices.State);
    }

    [Fact]
    public void FullScreenQuad_IsSharedThroughTheCacheAndDrawnAsAStripOfFour()
    {
        StandInDevice device = Device();
        FullScreenQuad quad = (FullScreenQuad)((IElementNode)device).Resources.GetOrCreate(FullScreenQuad.Factory);
        Assert.Same(quad, device.Cache.GetOrCreate(FullScreenQuad.Factory));
        quad.Render();
        StandInDraw draw = Assert.Single(device.Draws);
        Assert.Equal((LayoutMode.TriangleStrip, 0, 4, false), (draw.Mode, draw.Start, draw.Count, draw.Indexed));
        // The first corner (-1, -1) on the near plane, which is 0 for this device's depth range.
        ByteBuffer corners = ((StandInVertexArray)draw.Group.Vertices).Memory.Bytes;
        Assert.Equal((-1f, -1f, 0f), (System.BitConverter.Int32BitsToSingle(corners.GetInt32At(0)), System.BitConverter.Int32BitsToSingle(corners.GetInt32At(4)), System.BitConverter.Int32BitsToSingle(corners.GetInt32At(8))));
    }

    [Fact]
    public void ResourceCache_StoresAcquiresAndFlushes_AndTheLoaderStoresWhatItCreates()
    {
        StandInDevice device = Device();
        GpuResourceCache cache = device.Cache;
        FullScreenQuad quad = (FullScreenQuad)cache.GetOrCreate(FullScreenQuad.Factory);
        IGridCell held = cache.Acquire(FullScreenQuad.Factory);
        Assert.Same(quad, held);
        held.Dispose();
        // A key that is not streamed is created at once, and replaces the cached resource.
        RuntimeTests.EnsureTaskPool();
        ResourceLoader loader = device.Context.Loader;
        loader.Enqueue("quad", FullScreenQuad.Factory, cache);
        loader.Flush();
        Assert.False(loader.IsBusy);
        IGridCell loaded = cache.TryGetValue(FullScreenQuad.Factory);
        Assert.IsType<FullScreenQuad>(loaded);
        Assert.NotSame(quad, loaded);
        Assert.Equal(DisposeState.Disposed, quad.State);
        cache.Flush();
        Assert.Equal(DisposeState.Disposed, loaded.State);
        Assert.Null(cache.TryGetValue(FullScreenQuad.Factory));
        Assert.Null(cache.GetError(FullScreenQuad.Factory));
    }
    /// <summary>A key of a 40 MiB resource that nothing binds.</summary>
    private sealed class Block : ResourceBase, IComparableKey
    {
        private readonly int id;

        public Block(int id) => this.id = id;

        public override ValueKind Usage => ValueKind.Texture;

        public override long ByteSize => 40L << 20;

        protected override string DebugName => "Block";

        public IGridCell Create(RenderContext context) => new Block(id);

        public bool Equals(IComparableKey other) => other is Block block && block.id == id;

        public override int GetHashCode() => id;
    }

    [Fact]
    public void ResourceCache_CreatesARemovedKeyAgain()
    {
        GpuResourceCache cache = Device().Cache;
        cache.GetOrCreate(FullScreenQuad.Factory);
        cache.Remove(FullScreenQuad.Factory);
        Assert.IsType<FullScreenQuad>(cache.GetOrCreate(FullScreenQuad.Factory));
    }
    [Fact]
    public void ResourceCache_OverTheBudgetEvictsTheLeastRecentlyUsedUnboundEntry()
    {
        GpuResourceCache cache = Device(memory: 128).Cache;
        for (int i = 0; i < 4; i++)
            cache.GetOrCreate(new Block(i));
        Assert.Null(cache.TryGetValue(new Block(0)));
        Assert.NotNull(cache.TryGetValue(new Block(3)));
    }
    [Fact]
    public void ResourceCache_ReportsTheMegabytesInUseOutOfItsBudget()
    {
        IResourceSet cache = Device(memory: 128).Cache;
        for (int i = 0; i < 3; i++)
            cache.GetOrCreate(new Block(i));
        Assert.Equal((121, 128), (cache.Used, cache.Capacity));
    }
    [Fact]
    public void ResourceCache_UsedMegabytesIsWhatIsInUseAndTotalMegabytesTheBudget()
    {
        GpuResourceCache cache = Device(memory: 128).Cache;
        cache.GetOrCreate(new Block(0));
        Assert.Equal((41, 128), (cache.UsedMegabytes, cache.TotalMegabytes));
    }
    [Fact]
    public void ShaderEffectBase_AMalformedShaderSpecificationIsAGraphicsError()
    {
        GraphicsException e = Assert.Throws<GraphicsException>(() => ShaderEffectBase.ParseShaderSpec("XS | a | b"));
        Assert.Contains("Malformed shader specification: XS | a | b", e.Message);
    }
    [Fact]
    public void BufferBase_WritesIndicesInPlaceAndStagesContiguousRangesIntoOneWrite()
    {
        IElementNode device = Device();
        StandInIndexBuffer indices = (StandInIndexBuffer)device.CreateIndexBuffer(new[] { 9, 1, 2, 3 }, 1, 3);
        Assert.Equal((3, 2), (indices.Capacity, indices.Memory.Bytes.GetInt32At(4)));
        // A dynamic buffer is written where it is mapped; the write is cut at the buffer's end.
        StandInIndexBuffer mapped = (StandInIndexBuffer)device.CreateIndexBuffer(4, ShapeFlags.Dynamic);
        mapped.WriteIndices(2, new[] { 7, 8, 9 }, 0, 3);
        Assert.Equal((0, 7, 8), (mapped.Memory.Bytes.GetInt32At(0), mapped.Memory.Bytes.GetInt32At(8), mapped.Memory.Bytes.GetInt32At(12)));
        // A static one stages its ranges; adjoining ranges go out together on Flush.
        StandInVertexArray vertices = (StandInVertexArray)device.CreateVertexArray(GeometryBatch.VertexFormat, 4, ShapeFlags.None);
        int stride = vertices.Layout.Stride;
        ByteBuffer staged = vertices.BeginWrite(Anchor.Top);
        vertices.Clear(1, 1);
        staged.PutInt32(10);
        vertices.Clear(2, 1);
        staged.PutInt32(20);
        Assert.Equal(0, vertices.Memory.Bytes.GetInt32At(stride));
        vertices.Flush();
        Assert.Equal((0, 10, 20), (vertices.Memory.Bytes.GetInt32At(0), vertices.Memory.Bytes.GetInt32At(stride), vertices.Memory.Bytes.GetInt32At(2 * stride)));
        ByteBuffer data = ByteBuffer.Allocate(2 * stride);
        data.PutInt32(30);
        data.Position = stride;
        data.PutInt32(40);
        vertices.WriteRange(3, data, 1, 2);
        Assert.Equal(40, vertices.Memory.Bytes.GetInt32At(3 * stride));
    }

    [Fact]
    public void Effects_TechniquesDescribeTheirPassesAndUploadTheirParametersOnTheDeviceStandIn()
    {
        IElementNode device = Device();
        StandInPostFilter filter = (StandInPostFilter)device.CreateRenderer(new ProcessEffect());
        Assert.Equal((2, 3), (filter.Count, filter.ShaderCount));
        Assert.Equal(filter.GetShader(0, "VS"), filter.GetShader(1, "VS"));
        Assert.NotEqual(filter.GetShader(0, "PS"), filter.GetShader(1, "PS"));
        IGridSlice input = device.Factory.Create(4, 4, PixelFormat.Rgba8);
        filter.Source.Input = input;
        filter.Source.Offset = new Vector2f(0.25f, 0.5f);
        ((PostFilter)filter).Apply(1);
        Assert.Same(input, filter.GetValue(filter.FindSlot("g_input"), 0));
        Assert.Equal(new Vector2f(0.25f, 0.5f), filter.GetValue(filter.FindSlot("g_offset")));
        Assert.False(filter.HasChanged());
        StandInRenderSession session = (StandInRenderSession)device.CreateRenderer(new RendererTechnique(Direction3.Direct3D10));
        Assert.Equal(2, session.Count);
        Assert.Equal(new[] { "data_Position", "data_Color" }, session.Attributes);
        // Basic terrain: eight passes, none of them compute; the highlight goes up with the first update.
        StandInTerrainEffect terrain = (StandInTerrainEffect)device.CreateEffect(new TerrainTechnique(Edge2.Basic));
        Assert.Equal(Edge2.Basic, ((IStreamSource)terrain).Level);
        Assert.True(terrain.Contains(7));
        Assert.False(terrain.Contains(8));
        terrain.Source.HighlightColor = PackedColor.FromBytes(255, 0, 0);
        ((IStreamSource)terrain).Begin();
        Assert.Equal(1f, ((FloatVector4)terrain.GetValue(terrain.FindSlot("g_terrainHighlight"))).X);
        ((IStreamSource)terrain).SetPass(3);
        Assert.Equal(3, terrain.ActiveShaderSet);
        ((IStreamSource)terrain).End();
        Assert.Equal(-1, terrain.ActiveShaderSet);
    }

    [Fact]
    public void EnvironmentMapRenderer_BuildsTheSixFacesIntoACubeTextureOfTheDeviceStandIn()
    {
        RuntimeTests.EnsureTaskPool();
        StandInDevice device = Device();
        EnvironmentMapRenderer renderer = (EnvironmentMapRenderer)device.Cache.GetOrCreate(new AtmosphereProjection());
        renderer.SampleCount = 4;
        Assert.True(System.Threading.SpinWait.SpinUntil(() => renderer.Contains(0f), 20000));
        renderer.Run();
        StandInCubeTexture cube = (StandInCubeTexture)renderer.ReadTexture;
        Assert.Equal(4, cube.Size);
        for (Orientation face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++)
            Assert.Equal(4, cube.GetFace(face).Width);
        LightingState lighting = new LightingState();
        renderer.ApplyParameters(lighting);
        // The cube is made with levels 0, the full chain: edge 4 has levels 0 to 2.
        Assert.Equal(2f, lighting.EnvironmentLevels.X);
    }

    [Fact]
    public void TerrainTechnique_TessellationLevelPutsItsPatchAndVertexShadersInStagesOfTheDeviceStandIn()
    {
        IElementNode device = Device();
        Assert.True(device.IsSupported(new TerrainTechnique(Edge2.Tessellation)));
        StandInTerrainEffect terrain = (StandInTerrainEffect)device.CreateEffect(new TerrainTechnique(Edge2.Tessellation));
        // The material passes and the wireframe pass share the tessellate-vertex shader.
        Assert.NotNull(terrain.GetShader(3, "TP"));
        Assert.Equal(terrain.GetShader(3, "TV"), terrain.GetShader(7, "TV"));
        // Compute is the level above Tessellation: it keeps the tessellated passes.
        Assert.Equal(Edge2.Compute, TerrainTechnique.FindMaxLevel(device));
        Assert.NotNull(((StandInTerrainEffect)device.CreateEffect(new TerrainTechnique(Edge2.Compute))).GetShader(3, "TP"));
    }

    [Fact]
    public void TextureCube_ByteSizeCoversSixFacesOfItsEdgeAcrossItsLevels()
    {
        IElementNode device = Device();
        // Edge 4 with the full chain (levels 0): 16 + 4 + 1 texels a face, four bytes each.
        IRasterNode cube = device.CreateCubeTexture(4, PixelFormat.Rgba8, 0, true);
        Assert.Equal(6 * 21 * 4, ArrayUtil.SizeOf(cube));
    }

    [Fact]
    public void RendererTechnique_TheScaledRendererGeometryBatchPrefersHasTheLinePass()
    {
        IElementNode device = Device();
        // GeometryBatch selects pass 1 for zoomed lines; its fallback, None, draws them with pass 0.
        StandInRenderSession scaled = (StandInRenderSession)device.CreateRenderer(new RendererTechnique(Direction3.Scaled));
        Assert.True(scaled.Contains(1));
        Assert.False(((StandInRenderSession)device.CreateRenderer(new RendererTechnique(Direction3.None))).Contains(1));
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
        // The view point and axis of the last Update, and a shadow pass's camera block takes them.
        Assert.Equal((Vector3.Zero, new Vector3(0, 0, 1)), (shadows.ViewPoint, shadows.ViewDirection));
        CameraState camera = new CameraState();
        camera.LoadLightView(shadows, 0);
        Assert.Equal(Vector3.Zero, camera.Transform);
    }

    [Fact]
    public void TerrainView_RunsAFrameOfAGroundWithShadowsAndDrawsNothingBeforeItsFacesAreApplied()
    {
        RuntimeTests.EnsureTaskPool();
        StandInDevice device = Device();
        Mesh mesh = new Mesh(64);
        mesh.AddAttribute(VertexAttribute.CellCoordinate);
        mesh.AddAttribute(VertexAttribute.ErrorMetric);
        var buffer = new MeshBuffer(64, null, new Triangulator3(), mesh, null);
        ILayerCanvas canvas = BaseLayer.Create(257).Range(new VerticalRange(0, 10)).Constant(new Sample(0), BufferOptions.Elevation);
        IMathModel globe = ProjectedGeometryFactory.ForGeoreference(new Raster(CoordinateSystem.WGS84, RasterTransform.CreateCube()), RasterGridPosition.CreateDefault(256));
        var ground = new CornerMeshSmoother();
        ground.Attach(buffer, canvas, globe, null, 4);
        TerrainTile tile = new TerrainTile(new TerrainChunk(buffer, ExportFlags.None), ground);
        TerrainView view = new TerrainView(tile, new RenderPass(BlendMode3.Shadows), 256, 0.5);
        view.TerrainData = new AtmosphereProjection();
        view.Viewpoint = new Rect(0, 0, 64, 32);
        view.ShadowsEnabled = true;
        view.Begin(device.Context);
        view.Start();
        view.Run();
        // One patch node for the ground's layer; no face of the ground is applied yet, so no draw.
        Assert.Single(view.PatchNodes);
        Assert.Same(tile.ActiveLayer, view.PatchNodes[0].Layer);
        Assert.Empty(device.Draws);
        ((IRenderEvents)view).End();
        Assert.Empty(view.PatchNodes);
        Assert.Equal(Edge2.Low, view.MaxLodLevel);
    }

    [Fact]
    public void CameraPathPlayer_PlaysADecodedPathThroughItsKeys()
    {
        // Two keys per second, two keys: position, forward, up (three doubles each), then zoom.
        var output = new MemoryDataStream(256);
        var writer = new BinaryStream2(output);
        writer.WriteInt32(2);
        writer.WriteDouble(0);
        writer.WriteDouble(1);
        writer.WriteInt32(2);
        foreach (double x in new[] { 0.0, 10.0 })
        {
            foreach (double v in new[] { x, 0, 0, 0, 1, 0, 0, 0, 1, 1 })
                writer.WriteDouble(v);
        }
        var player = (CameraPathPlayer)new CameraPathPlayer().Decode(0, new BinaryStream2(MemoryDataStream.FromBytes(output.Buffer.Flip().ToArray())));
        var state = new CameraState2();
        player.Sample(0.5, state);
        Assert.Equal(10.0, state.Position.X, 4);
    }
    [Fact]
    public void CameraPathPlayer_AnEmptyPathLeavesTheCameraWhereItIs()
    {
        var state = new CameraState2();
        state.Position = new Vector3(7, 7, 7);
        new CameraPathPlayer().Sample(0.3, state);
        Assert.Equal(new Vector3(7, 7, 7), state.Position);
    }

    [Fact]
    public void CameraController_AnEscapeClickLeavesFreeMode()
    {
        var controller = new CameraController();
        controller.IsTransitioning = true;
        Assert.True(controller.Dispatch(ShaderOperand.CreateRegister(KeyCode.Escape, Size2.Zero, CodeFlags.None)));
        Assert.False(controller.IsTransitioning);
    }

    [Fact]
    public void GeometryBase_ConeSidesGetNormalsAtRightAnglesToTheSlope()
    {
        // A cone widening from radius 1 at the bottom to 2 at height 2, with rounded caps: its side
        // rises 1 for every 0.5 outward, so a side normal is (2 outward, -1 up) / sqrt 5.
        Mesh mesh = GeometryBase.CreateTorus(2, 1, 2, 1, 1, 4).GetVertexData();
        double[] p = mesh.GetDoubles(VertexAttribute.Position);
        float[] n = mesh.GetFloats(VertexAttribute.Normal);
        int sides = 0;
        for (int i = 0; i < mesh.VertexCount; i++)
        {
            double radius = System.Math.Sqrt(p[3 * i] * p[3 * i] + p[3 * i + 2] * p[3 * i + 2]);
            if (p[3 * i + 1] < 0 || p[3 * i + 1] > 2 || System.Math.Abs(radius - (1 + p[3 * i + 1] / 2)) > 1e-9)
                continue;
            sides++;
            Assert.Equal(-1 / System.Math.Sqrt(5), n[3 * i + 1], 5);
            Assert.Equal(2 / System.Math.Sqrt(5), (n[3 * i] * p[3 * i] + n[3 * i + 2] * p[3 * i + 2]) / radius, 5);
        }
        Assert.Equal(12, sides);
    }
}
