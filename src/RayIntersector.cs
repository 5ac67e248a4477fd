/*
 * Locates points and rays on a mesh stored as a tree of cells per cube face, returning either an
 * interpolated position or a filled PlantTransform. Point queries project the point onto each face
 * and descend from the face root into the child whose square holds the projected coordinate. At a
 * quad slot they pick the triangle with valid barycentric weights. Ray queries store origin and
 * direction in fields and call the inherited Apply. Its Select calls drive VisitNode, which culls
 * cells by bounding spheres, tests triangles and keeps the nearest hit in nearestDistance and
 * transform. Every query resets and returns the same transform instance, so read it before the
 * next query.
 */
using System;

internal sealed partial class RayIntersector : TileSearchBase, IFilter, IPathHolder
{
    /// <summary>
    /// Squared length of the ray direction, the coefficient a of the sphere quadratic. Ray
    /// distances are measured in multiples of the direction, not in world units.
    /// </summary>
    private double directionLengthSquared;

    private IntVec3 faceCoords;

    private double directionX;

    private double directionY;

    private double directionZ;

    private FloatScalar scales;

    /// <summary>
    /// Set on Attach when the model's Axis is non-zero; it swaps the second and third index of
    /// every stored triangle.
    /// </summary>
    private bool flipWinding;

    private float tolerance;

    /// <summary>
    /// Ray parameter of the closest triangle hit so far. double.MaxValue means no hit yet, and each
    /// new hit must be no farther than this.
    /// </summary>
    private double nearestDistance;

    private FloatVec3 normals;

    /// <summary>
    /// One reusable result object: every successful query resets and refills it, then returns the
    /// same reference.
    /// </summary>
    private readonly PlantTransform transform;

    private double originX;

    private double originY;

    private double originZ;

    private DoubleVec3 vertices;

    /// <summary>
    /// Holds 1 / (2a), so the quadratic's roots become ray parameters without a division per cell.
    /// </summary>
    private double inverseTwoA;

    /// <summary>
    /// Bounding-sphere radius per cell, indexed by cell number like the vertex channels.
    /// </summary>
    private float[] radii;

    public float Tolerance
    {
        get
        {
            return this.tolerance;
        }
        set
        {
            this.tolerance = value;
        }
    }

    public RayIntersector()
    {
        this.transform = new PlantTransform();
    }

    public override void Attach(IDataSource source)
    {
        base.Attach(source);
        // A cell number doubles as a vertex index: a cell's face coordinate and its sphere centre
        // are read from these channels at that index.
        this.vertices = (DoubleVec3)this.materialSource.GetChannel(VertexAttribute.Position);
        this.radii = this.materialSource.GetFloatArray(VertexAttribute.Radius);
        this.scales = (FloatScalar)this.materialSource.FindChannel(VertexAttribute.Scale);
        this.faceCoords = (IntVec3)this.materialSource.FindChannel(VertexAttribute.FaceCoord);
        this.normals = (FloatVec3)this.materialSource.FindChannel(VertexAttribute.Normal);
        // flipWinding depends on the source's model, so every attach refreshes it.
        this.flipWinding = (source.Model.Axis != 0);
    }

    public override void Detach()
    {
        this.vertices = null;
        this.radii = null;
        this.faceCoords = null;
        this.scales = null;
        this.normals = null;
        base.Detach();
    }

    [HotPath]
    public Vector3 Intersect(Vector3 point)
    {
        return this.Intersect(point.X, point.Y, point.Z);
    }

    /// <summary>
    /// Returns the vertex position interpolated at the point on the first face that yields a
    /// containing triangle, or Vector3.Zero when none does.
    /// </summary>
    [HotPath]
    public Vector3 Intersect(double x, double y, double z)
    {
        // Faces are tried in order, and the first one that yields a containing triangle wins.
        for (Orientation face = default(Orientation); face < Orientation.All; face++)
        {
            int cell;
            if ((cell = this.chunkData.GetFaceRoot(face)) >= 0)
            {
                CubeDirection direction = CubemapMath.PointToFaceCoord(x, y, z, face, 1073741824);
                if (!direction.IsInvalid)
                {
                    CubeCoord coord = CubemapMath.IntVectorToFaceCoord(this.faceCoords.GetVec3(cell), face, 1073741824);
                    Size2 corner = coord.Xy;
                    bool moved;
                    do
                    {
                        moved = false;
                        for (int i = 0; i < 4; i++)
                        {
                            int neighbor;
                            if ((neighbor = this.chunkData.FindNeighbor(cell, i)) >= 0)
                            {
                                coord = CubemapMath.IntVectorToFaceCoord(this.faceCoords.GetVec3(neighbor), face, 1073741824);
                                Size2 neighborCorner = coord.Xy;
                                // The child's square spans from this cell's coordinate to its
                                // mirror image through the child's coordinate, so the child
                                // coordinate is the square's centre. With corner (0,0) and child
                                // (4,4), the square runs from (0,0) to (8,8). Bounds are
                                // inclusive, so a point on a shared edge goes to the first slot
                                // tried.
                                Rect rect = Rect.FromPoints(corner.X, corner.Y, (neighborCorner.X << 1) - corner.X, (neighborCorner.Y << 1) - corner.Y);
                                if (!(direction.U < rect.MinX) && !(direction.U > rect.MaxX) && !(direction.V < rect.MinY) && !(direction.V > rect.MaxY))
                                {
                                    cell = neighbor;
                                    corner = neighborCorner;
                                    // Descending restarts the slot scan at slot 0 of the new cell.
                                    moved = true;
                                    break;
                                }
                            }
                            else if (neighbor != -1)
                            {
                                // A negative FindNeighbor value other than -1 names a quad at this
                                // slot, and heightSource supplies its four vertex indices.
                                this.heightSource.GetVertices(cell, i, out IntVector4 quad);
                                int first = quad.X;
                                int second = quad.Y;
                                int third = quad.Z;
                                // The quad is split along its X-Z diagonal into (X, Y, Z) and (X,
                                // Z, W). When the point lies in neither triangle, the next slot is
                                // tried.
                                Vector3 weights = this.FaceBarycentric(direction.U, direction.V, face, first, second, third);
                                if (weights.Equals(Vector3.Invalid))
                                {
                                    first = quad.X;
                                    second = quad.Z;
                                    third = quad.W;
                                    weights = this.FaceBarycentric(direction.U, direction.V, face, first, second, third);
                                    if (weights.Equals(Vector3.Invalid))
                                    {
                                        continue;
                                    }
                                }
                                // vertices.Data stores x, y and z for each vertex in turn, so the
                                // index times 3 is the x component.
                                first *= 3;
                                second *= 3;
                                third *= 3;
                                // Each output coordinate is the weighted sum of that coordinate
                                // over the triangle's three corners.
                                return new Vector3(weights.Dot(this.vertices.Data[first], this.vertices.Data[second], this.vertices.Data[third]), weights.Dot(this.vertices.Data[first + 1], this.vertices.Data[second + 1], this.vertices.Data[third + 1]), weights.Dot(this.vertices.Data[first + 2], this.vertices.Data[second + 2], this.vertices.Data[third + 2]));
                            }
                        }
                    }
                    while (moved);
                }
            }
        }
        return Vector3.Zero;
    }

    public PlantTransform Intersect(Vector3 point, Flags3 flags)
    {
        return this.Intersect(point.X, point.Y, point.Z, flags);
    }

    /// <summary>
    /// Runs the same descent as the position overload, but records the hit in transform instead. It
    /// stores the query point, the cell, the triangle indices and the weights, then runs
    /// transform.Evaluate over the channels with flags. Returns null when no face yields a hit.
    /// </summary>
    public PlantTransform Intersect(double x, double y, double z, Flags3 flags)
    {
        for (Orientation face = default(Orientation); face < Orientation.All; face++)
        {
            int cell;
            if ((cell = this.chunkData.GetFaceRoot(face)) >= 0)
            {
                CubeDirection direction = CubemapMath.PointToFaceCoord(x, y, z, face, 1073741824);
                if (!direction.IsInvalid)
                {
                    CubeCoord coord = CubemapMath.IntVectorToFaceCoord(this.faceCoords.GetVec3(cell), face, 1073741824);
                    Size2 corner = coord.Xy;
                    bool moved;
                    do
                    {
                        moved = false;
                        for (int i = 0; i < 4; i++)
                        {
                            int neighbor;
                            if ((neighbor = this.chunkData.FindNeighbor(cell, i)) >= 0)
                            {
                                coord = CubemapMath.IntVectorToFaceCoord(this.faceCoords.GetVec3(neighbor), face, 1073741824);
                                Size2 neighborCorner = coord.Xy;
                                Rect rect = Rect.FromPoints(corner.X, corner.Y, (neighborCorner.X << 1) - corner.X, (neighborCorner.Y << 1) - corner.Y);
                                if (!(direction.U < rect.MinX) && !(direction.U > rect.MaxX) && !(direction.V < rect.MinY) && !(direction.V > rect.MaxY))
                                {
                                    cell = neighbor;
                                    corner = neighborCorner;
                                    moved = true;
                                    break;
                                }
                            }
                            else if (neighbor != -1)
                            {
                                this.heightSource.GetVertices(cell, i, out IntVector4 quad);
                                int first = quad.X;
                                int second = quad.Y;
                                int third = quad.Z;
                                Vector3 weights = this.FaceBarycentric(direction.U, direction.V, face, first, second, third);
                                if (weights.Equals(Vector3.Invalid))
                                {
                                    first = quad.X;
                                    second = quad.Z;
                                    third = quad.W;
                                    weights = this.FaceBarycentric(direction.U, direction.V, face, first, second, third);
                                    if (weights.Equals(Vector3.Invalid))
                                    {
                                        continue;
                                    }
                                }
                                this.transform.Reset();
                                this.transform.Position = new Vector3(x, y, z);
                                this.transform.Group = cell;
                                this.transform.Indices = (this.flipWinding ? new Edge(first, third, second) : new Edge(first, second, third));
                                this.transform.Scale = weights;
                                this.transform.Evaluate(this.faceCoords, this.scales, this.vertices, this.normals, flags);
                                return this.transform;
                            }
                        }
                    }
                    while (moved);
                }
            }
        }
        return null;
    }

    public PlantTransform IntersectWorld(Vector3 point, Flags3 flags)
    {
        return this.IntersectWorld(point.X, point.Y, point.Z, flags);
    }

    /// <summary>
    /// Converts the world point into the model's local frame and multiplies it by the layer-count
    /// factor before running the face descent.
    /// </summary>
    public PlantTransform IntersectWorld(double x, double y, double z, Flags3 flags)
    {
        this.job.Model.ToLocal(x, y, z, out Vector3 local);
        return this.Intersect(local.Multiply((double)LayerSet.ScaleForCount(this.job.Layout.Count)), flags);
    }

    public PlantTransform Raycast(Box ray, Flags3 flags = Flags3.All)
    {
        return this.Raycast(ray.Origin.X, ray.Origin.Y, ray.Origin.Z, ray.Direction.X, ray.Direction.Y, ray.Direction.Z, flags);
    }

    /// <summary>
    /// Because ray parameters count multiples of the direction, the direction does not need to be
    /// normalised.
    /// </summary>
    public PlantTransform Raycast(double originX, double originY, double originZ, double directionX, double directionY, double directionZ, Flags3 flags = Flags3.All)
    {
        this.originX = originX;
        this.originY = originY;
        this.originZ = originZ;
        this.directionX = directionX;
        this.directionY = directionY;
        this.directionZ = directionZ;
        this.directionLengthSquared = directionX * directionX;
        this.directionLengthSquared += directionY * directionY;
        this.directionLengthSquared += directionZ * directionZ;
        this.inverseTwoA = 1.0 / (2.0 * this.directionLengthSquared);
        // double.MaxValue means no hit yet. Apply(Orientation.All) walks every face root and any
        // hit lowers this value, so an unchanged value after the walk means a miss.
        this.nearestDistance = 1.7976931348623157E+308;
        this.Apply(Orientation.All);
        if (this.nearestDistance == 1.7976931348623157E+308)
        {
            return null;
        }
        // Evaluate runs only once, for the nearest hit, after the whole walk.
        this.transform.Evaluate(this.faceCoords, this.scales, this.vertices, this.normals, flags);
        return this.transform;
    }

    /// <summary>
    /// Tests the quad at a -2 slot. The second triangle is tried only when the first misses, and
    /// Group is set only when IntersectTriangle accepted a closer hit.
    /// </summary>
    public override void Move(int cell, int edge)
    {
        this.heightSource.GetVertices(cell, edge, out IntVector4 quad);
        if (this.IntersectTriangle(quad.X, quad.Y, quad.Z) || this.IntersectTriangle(quad.X, quad.Z, quad.W))
        {
            this.transform.Group = cell;
        }
    }

    /// <summary>
    /// Entry point for a face root. It computes the squared distances from the ray origin to the
    /// cell's four corners, which VisitNode uses to order the children.
    /// </summary>
    public override void Select(int cell)
    {
        IntVector4 corners = this.chunkData.GetCorners(cell);
        Vector3 delta = this.vertices.GetVector(corners.X);
        delta = delta.Subtract(this.originX, this.originY, this.originZ);
        double distanceA = delta.LengthSquared;
        delta = this.vertices.GetVector(corners.Y);
        delta = delta.Subtract(this.originX, this.originY, this.originZ);
        double distanceB = delta.LengthSquared;
        delta = this.vertices.GetVector(corners.Z);
        delta = delta.Subtract(this.originX, this.originY, this.originZ);
        double distanceC = delta.LengthSquared;
        delta = this.vertices.GetVector(corners.W);
        delta = delta.Subtract(this.originX, this.originY, this.originZ);
        double distanceD = delta.LengthSquared;
        this.VisitNode(cell, distanceA, distanceB, distanceC, distanceD);
    }

    /// <summary>
    /// Barycentric weights of (u, v) in a triangle of integer face coordinates, returned as (A, B,
    /// C) for (first, second, third). Returns Vector3.Invalid when any weight is below -1e-8; that
    /// small margin lets points on an edge count as inside. Example: corners (0,0), (4,0), (0,4)
    /// with point (1,1) give ax 0, ay -4, bx 4, by 0 and denominator 16. The weights come out as
    /// weightC 0.25, weightB 0.25 and weightA 0.5.
    /// </summary>
    [HotPath]
    internal static Vector3 Barycentric(double u, double v, Size2 first, Size2 second, Size2 third)
    {
        int ax = first.X - third.X;
        int ay = first.Y - third.Y;
        int bx = second.X - first.X;
        int by = second.Y - first.Y;
        // The products are computed in long, so large face coordinates cannot overflow int.
        double denominator = (long)by * ax - (long)bx * ay;
        double weightC;
        if ((weightC = (bx * (v - first.Y) - by * (u - first.X)) / denominator) < -1E-08)
        {
            return Vector3.Invalid;
        }
        double weightB;
        if ((weightB = (ax * (v - third.Y) - ay * (u - third.X)) / denominator) < -1E-08)
        {
            return Vector3.Invalid;
        }
        double weightA;
        if ((weightA = 1.0 - weightB - weightC) < -1E-08)
        {
            return Vector3.Invalid;
        }
        return new Vector3(weightA, weightB, weightC);
    }

    /// <summary>
    /// Reads the integer face coordinates of three vertices, three ints per vertex, and projects
    /// each onto the face before the 2D weight test.
    /// </summary>
    private Vector3 FaceBarycentric(double u, double v, Orientation face, int first, int second, int third)
    {
        int offset = first * 3;
        Size2 firstCorner = CubemapMath.IntPointToFaceCoord(this.faceCoords.Data[offset], this.faceCoords.Data[offset + 1], this.faceCoords.Data[offset + 2], face, 1073741824).Xy;
        offset = second * 3;
        Size2 secondCorner = CubemapMath.IntPointToFaceCoord(this.faceCoords.Data[offset], this.faceCoords.Data[offset + 1], this.faceCoords.Data[offset + 2], face, 1073741824).Xy;
        offset = third * 3;
        Size2 thirdCorner = CubemapMath.IntPointToFaceCoord(this.faceCoords.Data[offset], this.faceCoords.Data[offset + 1], this.faceCoords.Data[offset + 2], face, 1073741824).Xy;
        return RayIntersector.Barycentric(u, v, firstCorner, secondCorner, thirdCorner);
    }

    /// <summary>
    /// Ray-triangle test on three vertex indices. An accepted hit lowers nearestDistance and
    /// rewrites transform. A rejection changes nothing, which is how the best hit survives later
    /// misses.
    /// </summary>
    private bool IntersectTriangle(int first, int second, int third)
    {
        int offset = first * 3;
        double pointX = this.vertices.Data[offset];
        double pointY = this.vertices.Data[offset + 1];
        double pointZ = this.vertices.Data[offset + 2];
        offset = second * 3;
        double edge1X = this.vertices.Data[offset] - pointX;
        double edge1Y = this.vertices.Data[offset + 1] - pointY;
        double edge1Z = this.vertices.Data[offset + 2] - pointZ;
        offset = third * 3;
        double edge2X = this.vertices.Data[offset] - pointX;
        double edge2Y = this.vertices.Data[offset + 1] - pointY;
        double edge2Z = this.vertices.Data[offset + 2] - pointZ;
        // Triangle normal as the cross product of the two edges. Its length cancels in the ratio
        // below.
        double normalX = edge1Y * edge2Z - edge1Z * edge2Y;
        double normalY = edge1Z * edge2X - edge1X * edge2Z;
        double normalZ = edge1X * edge2Y - edge1Y * edge2X;
        pointX -= this.originX;
        pointY -= this.originY;
        pointZ -= this.originZ;
        // Ray parameter where the ray meets the triangle's plane: normal·(p0 - origin) /
        // normal·direction.
        double distance = (normalX * pointX + normalY * pointY + normalZ * pointZ) / (this.directionX * normalX + this.directionY * normalY + this.directionZ * normalZ);
        // The negated form also rejects NaN from a ray lying in the plane. An infinite parameter
        // from a parallel ray fails one bound or the other, even against double.MaxValue.
        if (!(distance >= 0.0) || !(distance <= this.nearestDistance))
        {
            return false;
        }
        double hitX = this.directionX * distance;
        double hitY = this.directionY * distance;
        double hitZ = this.directionZ * distance;
        // hit is relative to the origin, and point was made relative to it above, so relative runs
        // from the first vertex to the hit point.
        double relativeX = hitX - pointX;
        double relativeY = hitY - pointY;
        double relativeZ = hitZ - pointZ;
        double edge1Length = edge1X * edge1X + edge1Y * edge1Y + edge1Z * edge1Z;
        double edge2Length = edge2X * edge2X + edge2Y * edge2Y + edge2Z * edge2Z;
        double edgeDot = edge1X * edge2X + edge1Y * edge2Y + edge1Z * edge2Z;
        double relativeDot1 = relativeX * edge1X + relativeY * edge1Y + relativeZ * edge1Z;
        double relativeDot2 = relativeX * edge2X + relativeY * edge2Y + relativeZ * edge2Z;
        // The weights solve relative = weightB·edge1 + weightC·edge2 using the 2x2 Gram matrix of
        // the edges, and each must exceed -1e-8.
        double denominator = edge1Length * edge2Length - edgeDot * edgeDot;
        double weightC = (edge1Length * relativeDot2 - edgeDot * relativeDot1) / denominator;
        if (!(weightC > -1E-08))
        {
            return false;
        }
        double weightB = (edge2Length * relativeDot1 - edgeDot * relativeDot2) / denominator;
        if (!(weightB > -1E-08))
        {
            return false;
        }
        double weightA = 1.0 - weightB - weightC;
        if (!(weightA > -1E-08))
        {
            return false;
        }
        // Equal distances are accepted, so a later triangle at the same parameter replaces the
        // earlier one.
        this.nearestDistance = distance;
        this.transform.Reset();
        // Direction receives the absolute hit point: the origin plus the offset along the ray.
        this.transform.Direction = new Vector3(this.originX + hitX, this.originY + hitY, this.originZ + hitZ);
        this.transform.Indices = (this.flipWinding ? new Edge(first, third, second) : new Edge(first, second, third));
        this.transform.Scale = new Vector3(weightA, weightB, weightC);
        return true;
    }

    /// <summary>
    /// Recursive cull over the cell's bounding sphere, which is centred at the vertex with the
    /// cell's own index and sized by radii[cell]. Distances A to D are squared distances from the
    /// origin to this cell's corners.
    /// </summary>
    private void VisitNode(int cell, double distanceA, double distanceB, double distanceC, double distanceD)
    {
        int offset = cell * 3;
        double deltaX = this.originX - this.vertices.Data[offset];
        double deltaY = this.originY - this.vertices.Data[offset + 1];
        double deltaZ = this.originZ - this.vertices.Data[offset + 2];
        // With delta = origin - centre, the ray meets the sphere where a t² - linear t + (|delta|²
        // - r²) = 0, so linear is -b of the usual form.
        double linear = -2.0 * (this.directionX * deltaX + this.directionY * deltaY + this.directionZ * deltaZ);
        double discriminant;
        // A cell whose radius is below tolerance is a leaf candidate, so tolerance sets how deep
        // the walk descends before testing polygons.
        bool isLeaf = (discriminant = (double)this.radii[cell]) < (double)this.tolerance;
        discriminant = linear * linear - 4.0 * this.directionLengthSquared * (deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ - discriminant * discriminant);
        // A negative discriminant means the ray's line misses the sphere.
        if (discriminant < 0.0)
        {
            return;
        }
        discriminant = MathUtil.Sqrt(discriminant);
        // The near root lies beyond the best hit, so nothing inside this sphere can improve it.
        if ((linear - discriminant) * this.inverseTwoA > this.nearestDistance)
        {
            return;
        }
        // The far root is negative, so the whole sphere lies behind the origin.
        if (linear + discriminant < 0.0)
        {
            return;
        }
        // Leaf cells that IsFree accepts are split into a fan from their first vertex, and the
        // walk stops at the first triangle accepted. A leaf that IsFree rejects is descended like
        // any other cell.
        if (isLeaf && this.chunkData.IsFree(cell))
        {
            int vertexCount = this.heightSource.GetVertices(cell, this.cellIndices);
            int first = this.cellIndices[0];
            for (int i = 2; i < vertexCount; i++)
            {
                if (this.IntersectTriangle(first, this.cellIndices[i - 1], this.cellIndices[i]))
                {
                    this.transform.Group = cell;
                    return;
                }
            }
            return;
        }
        // Slots are visited in the order ArrayUtil.SortOrder returns for the corner distances,
        // read two bits per slot from the low end. Each hit lowers nearestDistance, so the
        // visiting order decides how much the near-root test can prune later children.
        int order = ArrayUtil.SortOrder(distanceA, distanceC, distanceB, distanceD);
        for (int j = 0; j < 4; j++)
        {
            int edge = (order & 3);
            order >>= 2;
            int child;
            if ((child = this.chunkData.FindNeighbor(cell, edge)) >= 0)
            {
                // The child's corners are the vertex numbers stored raw in two neighbouring slots,
                // plus this cell's centre and the parent corner picked by edge. For edge 2, the
                // slots are (4-2)&3 = 2 and (1-2)&3 = 3.
                int left = this.chunkData.GetNeighborRaw(cell, 4 - edge & 3);
                int right = this.chunkData.GetNeighborRaw(cell, 1 - edge & 3);
                int next = child;
                Vector3 delta = this.vertices.GetVector(left);
                delta = delta.Subtract(this.originX, this.originY, this.originZ);
                double leftDistance = delta.LengthSquared;
                delta = this.vertices.GetVector(right);
                delta = delta.Subtract(this.originX, this.originY, this.originZ);
                this.VisitNode(next, leftDistance, delta.LengthSquared, deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ, ArrayUtil2<double>.PickByIndex(edge, distanceA, distanceC, distanceB, distanceD));
            }
            else if (child == -2)
            {
                // -2 marks a quad slot, which is tested directly; -1 slots are ignored.
                this.Move(cell, edge);
            }
        }
    }
}
