using Xunit;

public class TerrainMeshTests
{
    [Fact]
    public void PackAngle_OnlyRaisesTheSelectedHorizonByte()
    {
        // 45 degrees quantizes to 128 + 67.5 = 195, written into byte 2 of an empty word.
        Assert.Equal(195L << 16, AngleMath.PackAngle(0L, 2, 1f, 1f));
        // A lower angle leaves the larger stored byte, and the other bytes stay as they were.
        long word = (200L << 8) | 7L;
        Assert.Equal(word, AngleMath.PackAngle(word, 1, 1f, -1f));
        // Only the low three bits of the alias pick the byte: 9 is byte 1.
        Assert.Equal(195L << 8, AngleMath.PackAngle(0L, 9, 1f, 1f));
    }

    [Fact]
    public void QuantizeAndHashBytes_MapTheHorizonWordToOcclusion()
    {
        Assert.Equal(143, AngleMath.QuantizeAngle(10f));
        Assert.Equal(255, AngleMath.QuantizeAngle(100f));
        Assert.Equal(0, AngleMath.QuantizeAngle(-100f));
        // The byte sum is centred on 1020 (four bytes at 255) and scaled by 85.
        Assert.Equal(0, AngleMath.HashBytes(0xFFFFFFFFL));
        Assert.Equal(86700, AngleMath.HashBytes(-1L));
        Assert.Equal(-86700, AngleMath.HashBytes(0L));
    }

    [Fact]
    public void ComputeAngle_ReadsAStoredHorizonByteBackAsDegrees()
    {
        // Bytes above and below 127.5 index the same slope table, upward and downward.
        Assert.Equal(-AngleMath.ComputeAngle(1f, 0f, 128), AngleMath.ComputeAngle(1f, 0f, 127));
        // The stored slope scales with the distance, so with no offset the angle doesn't depend on it.
        Assert.Equal(AngleMath.ComputeAngle(1f, 0f, 143), AngleMath.ComputeAngle(4f, 0f, 143), 4);
        // A height offset raises the angle above the stored one: 1 up at distance 1 is just over 45 degrees.
        Assert.InRange(AngleMath.ComputeAngle(1f, 1f, 128), 45f, 45.5f);
        Assert.True(AngleMath.ComputeAngle(1f, 0f, 255) > 80f);
    }

    [Fact]
    public void Combine_FoldsCountSignsIntoAnOctant()
    {
        Assert.Equal(7, AngleMath.Combine(1, 1));
        Assert.Equal(AngleMath.Combine(5, 3), AngleMath.Combine(1, 1));
        Assert.NotEqual(AngleMath.Combine(1, 1), AngleMath.Combine(-1, 1));
    }

    static ViewFrustum ClipCube()
    {
        // The identity as view-projection: x and y in -1..1, and (high accuracy) z in 0..1.
        var frustum = new ViewFrustum();
        frustum.ExtractFromMatrix(Matrix42.Identity);
        return frustum;
    }

    [Fact]
    public void ViewFrustum_ExtractsSixPlanesInTheirSlots()
    {
        ViewFrustum frustum = ClipCube();
        Assert.Equal(1, frustum.Seek(0).DistanceTo(Vector3.Zero), 9);   // left: x >= -1
        Assert.Equal(2, frustum.Seek(1).DistanceTo(new Vector3(-1, 0, 0)), 9); // right: x <= 1
        Assert.Equal(0.5, frustum.Seek(4).DistanceTo(new Vector3(0, 0, 0.5)), 9); // near: z >= 0
        Assert.Equal(0.5, frustum.Seek(5).DistanceTo(new Vector3(0, 0, 0.5)), 9); // far: z <= 1
        // Without high accuracy the near plane is w + z >= 0.
        var loose = new ViewFrustum { Enabled = false };
        loose.ExtractFromMatrix(Matrix42.Identity);
        Assert.True(loose.Seek(4).DistanceTo(new Vector3(0, 0, -0.5)) > 0);
    }

    [Fact]
    public void ComputeMask_CullsInsidesAndStraddlersOfSpheresBoxesAndSweeps()
    {
        ICursor frustum = ClipCube();
        Assert.Equal(int.MaxValue, frustum.ComputeMask(new Vector3(0, 0, 0.5), 0.25));
        Assert.Equal(-1, frustum.ComputeMask(new Vector3(5, 0, 0.5), 0.5));
        // Straddling the right plane (slot 1) clears its bit; a skipped plane is not tested.
        Assert.Equal(int.MaxValue ^ 2, frustum.ComputeMask(new Vector3(1, 0, 0.5), 0.25));
        Assert.Equal(int.MaxValue, frustum.ComputeMask(new Vector3(1, 0, 0.5), 0.25, 2));
        // Touching a plane from outside counts as culled.
        Assert.Equal(-1, frustum.ComputeMask(new Vector3(1.5, 0, 0.5), 0.5));
        var box = Bounds.FromMatrix(new Matrix42(0.2, 0, 0, 0, 0, 0.2, 0, 0, 0, 0, 0.2, 0, 0, 0, 0, 1));
        Assert.Equal(int.MaxValue ^ (1 << 4), frustum.ComputeMask(box));
        // A sphere swept from outside into the frustum straddles the plane it crosses.
        Assert.Equal(int.MaxValue ^ 2, frustum.ComputeMask(new Vector3(3, 0, 0.5), 0.1, new Vector3(-3, 0, 0)));
        Assert.Equal(-1, frustum.ComputeMask(new Vector3(3, 0, 0.5), 0.1, new Vector3(1, 0, 0)));
    }

    [Fact]
    public void DistanceQueries_WithoutAnAttachedMeshReportNoSurface()
    {
        // Without a data source the field has no model: every point is infinitely far and the normal undefined.
        var field = new DistanceField();
        Assert.Equal(double.PositiveInfinity, field.DistanceTo(new Vector3(1, 2, 3)));
        Assert.Equal(double.PositiveInfinity, field.DistanceAndNormal(new Vector3(1, 2, 3), out Vector3 normal));
        Assert.True(normal.IsInvalid);
        // The branch-and-bound query has no ready job, so it answers 0.
        Assert.Equal(0, new MinDistanceQuery().Query(new Vector3(1, 2, 3)));
    }

    static Mesh Samples(params double[] xyzr)
    {
        var mesh = new Mesh(xyzr.Length / 4);
        mesh.AddAttribute(VertexAttribute.SamplePosition);
        mesh.AddAttribute(VertexAttribute.Radius);
        mesh.AddAttribute(VertexAttribute.Specular);
        for (int i = 0; i < mesh.VertexCount; i++)
        {
            for (int k = 0; k < 3; k++)
                mesh.GetDoubles(VertexAttribute.SamplePosition)[i * 3 + k] = xyzr[i * 4 + k];
            mesh.GetFloats(VertexAttribute.Radius)[i] = (float)xyzr[i * 4 + 3];
        }
        return mesh;
    }

    [Fact]
    public void TerrainSurface_SplitsWhereTheTintedValueExceedsTheThreshold()
    {
        Mesh mesh = Samples(0, 0, 0, 1, 5, 0, 0, 1);
        float[] specular = mesh.GetFloats(VertexAttribute.Specular);
        specular[0] = 0.5f;
        specular[1] = 2f;
        var surface = new TerrainSurface();
        surface.Bind(mesh);
        surface.Refresh();
        Assert.False(surface.ShouldSplit(0, 0, 0, 1));
        Assert.True(surface.ShouldSplit(1, 0, 0, 1));
        // A new tint takes effect at the next Refresh, and negative weights count as zero.
        surface.Tint = new FloatVector4(4, 0, 0, 0);
        Assert.False(surface.ShouldSplit(0, 0, 0, 1));
        surface.Refresh();
        Assert.True(surface.ShouldSplit(0, 0, 0, 1));
        surface.Tint = new FloatVector4(-1, 0, 0, 0);
        surface.Refresh();
        Assert.False(surface.ShouldSplit(1, 0, 0, 1));
    }

    [Fact]
    public void ScreenSurface_RefreshesAndAlwaysSplitsAroundTheViewpoint()
    {
        // A sample whose sphere holds the viewpoint at the frame centre.
        Mesh mesh = Samples(0, 0, 0, 10);
        mesh.AddAttribute(VertexAttribute.Normal);
        var surface = new ScreenSurface { Transform = new ViewFrame(), Occluder = new CameraSettings() };
        surface.Bind(mesh);
        surface.Refresh();
        Assert.True(surface.ShouldSplit(0, 0, 0, 1e9));
    }

    [Fact]
    public void PlantTransform_InterpolatesTheHitTriangleButKeepsFieldsSetBefore()
    {
        // A hit triangle as RayIntersector hands it over: corner indices and barycentric weights.
        var coords = new IntVec3(3);
        coords.SetVec3(0, new Edge(5, 0, 0));
        coords.SetVec3(1, new Edge(5, 4, 0));
        coords.SetVec3(2, new Edge(5, 0, 8));
        var positions = new DoubleVec3(3);
        positions.SetVector(1, new Vector3(1, 0, 0));
        positions.SetVector(2, new Vector3(0, 1, 0));
        var hit = new PlantTransform { Indices = new Edge(0, 1, 2), Scale = new Vector3(0.5, 0.25, 0.25) };
        hit.Evaluate(coords, null, positions, null);
        // All corners share x = 5, so that is the face plane; the other axes are interpolated.
        Assert.Equal(new Vector3(5, 1, 2), hit.Position);
        Assert.Equal(Orientation.PositiveX, hit.Kind);
        Assert.Equal(new Vector3(0.25, 0.25, 0), hit.Direction);
        // Without stored normals the normal is the cross product of the triangle's edges.
        Assert.Equal(1f, hit.Normal.Z);
        // The query point set before evaluation stays; the other fields are still filled in.
        var query = new PlantTransform { Position = new Vector3(9, 9, 9), Indices = new Edge(0, 1, 2), Scale = new Vector3(0.5, 0.25, 0.25) };
        query.Evaluate(coords, null, positions, null);
        Assert.Equal(new Vector3(9, 9, 9), query.Position);
        Assert.Equal(new Vector3(0.25, 0.25, 0), query.Direction);
    }

    [Fact]
    public void ExtractFromMatrix_KeepsAPointInsideAPerspectiveFrustum()
    {
        var frustum = new ViewFrustum();
        frustum.ExtractFromMatrix(Matrix42.Perspective(System.Math.PI / 2, 1, 1, 100, false, true));
        Assert.Equal(int.MaxValue, ((ICursor)frustum).ComputeMask(new Vector3(0, 0, 50), 1));
        Assert.Equal(-1, ((ICursor)frustum).ComputeMask(new Vector3(0, 0, 200), 1));
    }

    [Fact]
    public void Triangulator3_DecodesAStripWithAlternatingWinding()
    {
        var buffer = new IndexBuffer2 { Owner = Quality.Strip };
        new[] { 0, 1, 2, 3 }.CopyTo(buffer.Data, 0);
        buffer.Init(4, false);
        ArrayList<int> triangles = new Triangulator3().Decode(buffer);
        Assert.Equal(new[] { 0, 1, 2, 1, 3, 2 }, System.Linq.Enumerable.Take(triangles.Items, triangles.Count));
    }

    private sealed class SplitEverywhere : ILevelLimiter
    {
        public bool CanRefine(int vertex, int root, int parent, int maxLevel) => true;
    }

    [Fact]
    public void MeshTree_AttachedToABuffer_RefinesARootIntoAMidpointAndReleasesIt()
    {
        var buffer = new MeshBuffer(64, null, null, new Mesh(64), null);
        ILayerCanvas canvas = BaseLayer.Create(257).Range(new VerticalRange(0, 10)).Constant(new Sample(0), BufferOptions.Elevation);
        IMathModel globe = ProjectedGeometryFactory.ForGeoreference(new Raster(CoordinateSystem.WGS84, RasterTransform.CreateCube()), RasterGridPosition.CreateDefault(256));
        var tree = new CornerMeshSmoother();
        tree.Attach(buffer, canvas, globe, new SplitEverywhere(), 4);
        Assert.Same(tree, buffer.Queue.GetAt(0));
        Assert.Same(tree, buffer.Trees[tree.BufferIndex]);
        // A root R whose first link P has its second link Q; R's north and south children are unresolved.
        int root = buffer.AllocateEdge(0L), p = buffer.AllocateEdge(0L), q = buffer.AllocateEdge(0L);
        int[] links = buffer.FaceStates, children = buffer.FaceNeighbours;
        links[root] = p;
        links[p | 1] = q;
        children[root] = children[root | 2] = -2;
        tree.SubdivideNode(1, root, root);
        // The north lookup built the midpoint of P and Q, linked back to R and fixed until its sample comes.
        int mid = children[root];
        Assert.True(mid >= 0);
        Assert.Equal(4, buffer.Vertices.UsedCount);
        Assert.Equal(root, links[mid]);
        Assert.Equal(q, links[mid | 2]);
        Assert.NotEqual(0, links[mid | 3] & 1 << 4);
        // Releasing the subtree drops every reference the buffer holds for R and the midpoint.
        tree.ReleaseSubtree(root);
        Assert.Equal(2, buffer.Vertices.UsedCount);
        Assert.Equal(-1, children[root]);
    }

    [Fact]
    public void MeshTree_ARootWithoutAParentTakesItsCornersFromTheFaceTable()
    {
        // Node 0 is a face root whose parent entry is negative; the face table row is root, corners, parent, data.
        var tree = new MeshTree(new[] { 0, 7, 8, -1, 9 }, new[] { -1, -1, -1, -1 }, new[] { -1 }, new[] { 9 });
        Assert.Equal(new IntVector4(7, 8, -1, 9), tree.GetCorners(0));
    }

    private sealed class DisabledPlants : PlantSettings
    {
        public override bool IsEnabled => false;
    }

    [Fact]
    public void SectorPlanter_DisabledSettingsWithoutSlopeDataPlantNothing()
    {
        // No slope attribute is attached, so a disabled configuration must reject cells without reading slopes.
        var planter = new SectorPlanter();
        planter.Configure(new DisabledPlants());
        Assert.Null(Record.Exception(() => planter.Select(0)));
    }
}
