/*
 * Finds the smallest distance from a query point to the mesh by a best-first descent of the node
 * tree. QueryPoint stores the point and resets bestDistance, then Apply calls Select on each root,
 * which starts Search. Node centres can lower bestDistance, and so can the quad triangles that
 * Move tests at leaf quadrants; each later branch is pruned against the current bestDistance.
 * QueryPoint returns 0 when no job is ready, so 0 alone does not distinguish that case from
 * contact.
 */
#pragma warning disable
internal sealed class MinDistanceQuery : TileSearchBase {
    private double bestDistance;
    private double queryX;
    private double queryY;
    private double queryZ;
    private DoubleVec3 positions;
    private float[] radii;
    public double Query(Vector3 point) {
        return this.QueryPoint(point.X, point.Y, point.Z);
    }
    public double QueryPoint(double x, double y, double z) {
        if (job == null || !job.IsReady) {
            return 0d;
        }
        this.queryX = x;
        this.queryY = y;
        this.queryZ = z;
        this.bestDistance = double.MaxValue;
        this.Apply(Orientation.All);
        return this.bestDistance;
    }
    public override void Attach(IDataSource source) {
        base.Attach(source);
        this.positions = (DoubleVec3)materialSource.GetAttribute(VertexAttribute.Position);
        this.radii = materialSource.GetFloats(VertexAttribute.Radius);
    }
    public override void Detach() {
        this.positions = null;
        this.radii = null;
        base.Detach();
    }
    /// <summary>
    /// Reads the quad's four vertex indices from the palette for this cell and side, splits the
    /// quad along the first-to-third diagonal into two triangles, and keeps the nearer of the two
    /// distances.
    /// </summary>
    public override void Move(int cell, int off) {
        IntVector4 quad;
        job.Palette.GetQuad(cell, off, out quad);
        Vector3 first = this.positions.GetVector(quad.X);
        Vector3 second = this.positions.GetVector(quad.Y);
        Vector3 third = this.positions.GetVector(quad.Z);
        Vector3 fourth = this.positions.GetVector(quad.W);
        Vector3 query = new Vector3(this.queryX, this.queryY, this.queryZ);
        double distance = MathUtil.Min(GeometryUtil.TriangleDistance(query, first, second, third), GeometryUtil.TriangleDistance(query, first, third, fourth));
        if (distance < this.bestDistance) {
            this.bestDistance = distance;
        }
    }
    public override void Select(int index) {
        int node = index;
        Vector3 offset = this.positions.GetVector(index);
        offset = offset.Subtract(this.queryX, this.queryY, this.queryZ);
        this.Search(node, offset.Length, this.radii[index]);
    }
    private void Search(int node, double distance, float radius) {
        // When a sphere's nearest possible point is farther than the best distance so far, it
        // cannot improve the result, so the whole subtree is skipped.
        if (distance - radius > this.bestDistance) {
            return;
        }
        // The node centre itself counts as a candidate point, which tightens the bound before the
        // children are visited.
        if (distance < this.bestDistance) {
            this.bestDistance = distance;
        }
        int child0, child1, child2, child3;
        double distance0, distance1, distance2, distance3;
        float radius0, radius1, radius2, radius3;
        int order;
        if ((child0 = chunkData.GetChild(node, 0)) >= 0) {
            int offset0 = child0 * 3;
            distance0 = GeometryUtil.Length(this.positions.Values[offset0] - this.queryX, this.positions.Values[offset0 + 1] - this.queryY, this.positions.Values[offset0 + 2] - this.queryZ);
            radius0 = this.radii[child0];
        }
        else {
            // Missing children get distance 0 and radius 0, so their sort key is 0; the loop below
            // skips them or passes them to Move according to the child value.
            distance0 = 0d;
            radius0 = 0f;
        }
        if ((child1 = chunkData.GetChild(node, 1)) >= 0) {
            int offset1 = child1 * 3;
            distance1 = GeometryUtil.Length(this.positions.Values[offset1] - this.queryX, this.positions.Values[offset1 + 1] - this.queryY, this.positions.Values[offset1 + 2] - this.queryZ);
            radius1 = this.radii[child1];
        }
        else {
            distance1 = 0d;
            radius1 = 0f;
        }
        if ((child2 = chunkData.GetChild(node, 2)) >= 0) {
            int offset2 = child2 * 3;
            distance2 = GeometryUtil.Length(this.positions.Values[offset2] - this.queryX, this.positions.Values[offset2 + 1] - this.queryY, this.positions.Values[offset2 + 2] - this.queryZ);
            radius2 = this.radii[child2];
        }
        else {
            distance2 = 0d;
            radius2 = 0f;
        }
        if ((child3 = chunkData.GetChild(node, 3)) >= 0) {
            int offset3 = child3 * 3;
            distance3 = GeometryUtil.Length(this.positions.Values[offset3] - this.queryX, this.positions.Values[offset3 + 1] - this.queryY, this.positions.Values[offset3 + 2] - this.queryZ);
            radius3 = this.radii[child3];
        }
        else {
            distance3 = 0d;
            radius3 = 0f;
        }
        // Children are visited in order of nearest lower bound, so bestDistance shrinks early and
        // later siblings prune more; slot i sits in bits 2i to 2i+1 of order.
        order = ArrayUtil.SortIndices(distance0 - radius0, distance1 - radius1, distance2 - radius2, distance3 - radius3);
        for (int i = 0; i < 4; i++) {
            int slot = order >> (i << 1) & 3;
            int child = ArrayUtil2<int>.Pick(slot, child0, child1, child2, child3);
            double childDistance = ArrayUtil2<double>.Pick(slot, distance0, distance1, distance2, distance3);
            float childRadius = ArrayUtil2<float>.Pick(slot, radius0, radius1, radius2, radius3);
            if (child >= 0) {
                this.Search(child, childDistance, childRadius);
            }
            else if (child < -1) {
                this.Move(node, slot);
            }
        }
    }
}
