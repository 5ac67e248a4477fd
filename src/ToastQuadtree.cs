/// <summary>
/// Builds a spherical triangle mesh over a square grid 2^level cells on a side and projects through
/// it in both directions. The constructor recursively splits the eight octants of the unit sphere
/// into grid-aligned triangles and stores one unit vector per grid point, with (0,0,1) at the grid
/// centre and (0,0,−1) at the four corners. Interpolate turns latitude and longitude into a
/// direction, picks the octant by coordinate signs and lets TryLocate descend the mesh to a
/// smallest triangle, blending its grid positions. Extrapolate finds the grid triangle under a
/// point and blends its vertex vectors back into angles, with grid positions given as x and y from
/// −90 to 90.
/// </summary>
internal sealed class ToastQuadtree : ProjectionMethodBase {
    /// <summary>
    /// Row-major storage with stride entries per row: the index is row·stride + column, for grid
    /// points 0..size on each axis.
    /// </summary>
    private readonly Vector3[] vertices;
    private readonly int half;
    /// <summary>
    /// Equals size/180, the grid cells per output unit, since −90..90 spans 180 units; level 2
    /// gives 4/180.
    /// </summary>
    private readonly double cellsPerDegree;
    private readonly int stride;
    private readonly int size;
    /// <summary>
    /// Stored in radians. Interpolate subtracts the longitude from it, and BlendVertices subtracts
    /// the azimuth from it.
    /// </summary>
    private readonly double rotation;
    private readonly int level;

    public override Point2
     Interpolate(double latitude, double longitude)
    {
        // FromSpherical takes rotation − longitude and π/2 − latitude, the same pair BlendVertices
        // reads back from ToSpherical.
        Vector3 direction = GeometryUtil.FromSpherical(1d, rotation - longitude, 1.5707963267948966
          - latitude);
        Point2 result;
        // Each of the eight sign combinations of Z, Y and X names one octant. The Z ≥ 0 octants
        // share the grid centre (half, half), and the Z < 0 octants each use a grid corner.
        if (direction.Z < 0d) {
            if (direction.Y < 0d) {
                if (direction.X < 0d) {
                    if (this.TryLocate(direction, new Size2(0, this.size),
                      new Size2(0, this.half),
                      new Size2(this.half, this.size), out result)) {
                        return result;
                    }
                } else if (this.TryLocate(direction,
                  new Size2(this.size, this.size),
                    new Size2(this.half, this.size),
                      new Size2(this.size, this.half),
                   out result)) {
                    return result;
                }
            } else if (direction.X < 0d) {
                if (this.TryLocate(direction, new Size2(0, 0),
                  new Size2(this.half, 0),
                    new Size2(0, this.half), out result)) {
                    return result;
                }
            } else if (this.TryLocate(direction,
              new Size2(this.size, 0),
                new Size2(this.size, this.half),
                  new Size2(this.half, 0), out result)) {
                return result;
            }
        } else if (direction.Y < 0d) {
            if (direction.X < 0d) {
                if (this.TryLocate(direction, new Size2(this.half,
                  this.half), new Size2(this.half, this.size),
                    new Size2(0, this.half), out result)) {
                    return result;
                }
            } else if (this.TryLocate(direction, new Size2(this.half,
              this.half), new Size2(this.size, this.half),
                new Size2(this.half, this.size), out result)) {
                return result;
            }
        } else if (direction.X < 0d) {
            if (this.TryLocate(direction, new Size2(this.half, this.half),
              new Size2(0, this.half),
                new Size2(this.half, 0), out result)) {
                return result;
            }
        } else if (this.TryLocate(direction, new Size2(this.half, this.half),
          new Size2(this.half, 0),
            new Size2(this.size, this.half),
              out result)) {
            return result;
        }

        // Reached when TryLocate finds no hit in the chosen octant.
        return Point2.Empty;
    }

    public override Point2
    Extrapolate(double x, double y)
    {
        int stepX, stepY;
        // Shifts coordinates from −90..90 to grid units 0..size.
        double column = (x + 90d) * cellsPerDegree;
        double row = (y + 90d) * cellsPerDegree;
        int cellX;
        // On the non-positive side the cell index rounds up, is clamped to 1..size, and steps
        // toward lower indices, so a cell extends from its corner toward the grid centre. The
        // positive side floors within 0..size−1 and steps upward.
        if (x <= 0d) {
            stepX = -1;
            cellX = MathUtil.Clamp((int)(stepX
              * MathUtil.Floor(stepX * column)), 1, this.size);
        } else {
            stepX = 1;
            cellX = MathUtil.Clamp((int)(stepX
              * MathUtil.Floor(stepX * column)), 0, this.size - 1);
        }

        int cellY;
        if (y <= 0d) {
            stepY = -1;
            cellY = MathUtil.Clamp((int)(stepY
              * MathUtil.Floor(stepY * row)), 1, this.size);
        } else {
            stepY = 1;
            cellY = MathUtil.Clamp((int)(stepY
              * MathUtil.Floor(stepY * row)), 0, this.size - 1);
        }

        // u and v measure how far the point lies from the chosen corner along stepX and stepY.
        double u = stepX * (column - cellX);
        double v = stepY * (row - cellY);
        int first;
        // Each cell holds two triangles split by the anti-diagonal. Past it, the point is mirrored
        // into the far triangle, whose first corner is the diagonal grid point (cellX + stepX,
        // cellY + stepY).
        if (u + v > 1d) {
            double swap = 1d - v;
            v = 1d - u;
            u = swap;
            first = (cellY + stepY) * stride + cellX + stepX;
        } else {
            first = cellY * stride + cellX;
        }

        // At level 2 with x = y = 45: column = row = 3, cellX = cellY = 3 and u = v = 0, so the
        // result is exactly vertex 3·5 + 3 = 18. At x = y = 0 the cell rounds to (2, 2), the
        // centre vertex (0, 0, 1).
        return BlendVertices(first, cellY * stride + cellX + stepX,
          (cellY + stepY) * stride + cellX, u, v);
    }

    public override string
    ToString()
    {
        return
        TextBuilder.CreateParser("Toast_#").Format(this.level, NumberStyle.Default);
    }

    internal
    ToastQuadtree(double rotationDegrees, int level)
    {
        this.rotation = rotationDegrees * 0.017453292519943295;
        this.level = level;
        // size = 2^level, and stride is one more because the grid has size + 1 points per side.
        this.size = 1 << level;
        this.half = this.size >> 1;
        this.stride = this.size + 1;
        this.cellsPerDegree = this.size / 180d;
        this.vertices = new Vector3[this.stride * this.stride];
        int middle;
        middle = this.size / 2;
        // Eight calls, one per octant, each map a pole and two axis points onto a grid triangle.
        // The four calls with (0,0,−1) start from a grid corner, and the four with (0,0,1) start
        // from the centre.
        Subdivide(new Vector3(0d, 0d, -1d), new Vector3(0d, -1d, 0d),
          new Vector3(-1d, 0d, 0d),
            new Size2(0, this.size), new Size2(middle, this.size),
              new Size2(0, middle));
        Subdivide(new Vector3(0d, 0d, -1d), new Vector3(0d, -1d, 0d),
          new Vector3(1d, 0d, 0d),
            new Size2(this.size, this.size),
          new Size2(middle, this.size),
            new Size2(this.size, middle));
        this.Subdivide(new Vector3(0d, 0d, -1d),
          new Vector3(0d, 1d, 0d),
          new Vector3(-1d, 0d, 0d), new Size2(0, 0),
          new Size2(middle, 0), new Size2(0, middle));
        this.Subdivide(new Vector3(0d, 0d, -1d), new Vector3(0d, 1d, 0d),
          new Vector3(1d, 0d, 0d), new Size2(this.size, 0),
            new Size2(middle, 0), new Size2(this.size, middle));
        this.Subdivide(new Vector3(0d, 0d, 1d),
          new Vector3(-1d, 0d, 0d),
          new Vector3(0d, -1d, 0d), new Size2(middle, middle),
            new Size2(0, middle), new Size2(middle, this.size));
        this.Subdivide(new Vector3(0d, 0d, 1d), new Vector3(-1d, 0d, 0d),
           new Vector3(0d, 1d, 0d), new Size2(middle, middle),
          new Size2(0, middle), new Size2(middle, 0));
        this.Subdivide(new Vector3(0d, 0d, 1d), new Vector3(1d, 0d, 0d),
          new Vector3(0d, -1d, 0d),
            new Size2(middle, middle), new Size2(this.size, middle),
              new Size2(middle, this.size));
        this.Subdivide(new Vector3(0d, 0d, 1d), new Vector3(1d, 0d, 0d),
          new Vector3(0d, 1d, 0d),
            new Size2(middle, middle), new Size2(this.size, middle),
              new Size2(middle, 0));
        // Subdivide writes only the second corner of its smallest triangles. These five points are
        // always passed as a first corner, so they are written here.
        this.SetVertex(0, 0, new Vector3(0d, 0d, -1d));
        this.SetVertex(this.size, 0, new Vector3(0d, 0d, -1d));
        this.SetVertex(0, this.size, new Vector3(0d, 0d, -1d));
        this.SetVertex(this.size, this.size, new Vector3(0d, 0d, -1d));
        this.SetVertex(middle, middle, new Vector3(0d, 0d, 1d));
    }

    private Point2 BlendVertices(int first, int second, int third, double u,
      double v)
    {
        // These are barycentric weights: w for first, u for second and v for third. The weighted
        // sum of the three unit vectors goes to ToSpherical.
        double w = 1d - u - v;
        Vector3 spherical;
        Vector3 sum = this.vertices[first].Scale(w);
        sum = sum.Add(this.vertices[second].Scale(u));
        spherical = GeometryUtil.ToSpherical(sum.Add(this.vertices[third].Scale(v)));
        // Undoes the angles used in Interpolate: longitude = rotation − azimuth, wrapped by
        // NormalizeRadians, and latitude = π/2 − Z.
        return new Point2(LatLon.NormalizeRadians(rotation - spherical.Y,
          false), 1.5707963267948966 - spherical.Z);
    }

    private void SetVertex(int column, int row, Vector3 vertex)
    {
        vertices[row * stride + column] = vertex;
    }

    /// <summary>
    /// Casts a ray from the origin along direction through the triangle with the given grid
    /// corners; a non-negative IntersectTriangle result counts as a hit and yields barycentric
    /// weights. Large triangles are split at edge midpoints, and the search continues in the child
    /// whose weight exceeds 0.5, or else the middle child. At the finest level, the weights blend
    /// the corners' grid positions into −90..90 units. A miss returns false with Point2.Empty.
    /// </summary>
    private bool TryLocate(Vector3 direction, Size2 first, Size2 second, Size2 third,
      out Point2 result)
    {
        Vector3 weights;
        if (GeometryUtil.IntersectTriangle(Vector3.Zero, direction, vertices[first.Height
          * stride + first.Width], vertices[second.Height * stride + second.Width],
            vertices[third.Height * stride + third.Width], out weights) >= 0d) {
            // Descent continues while the Length of the second-to-third corner offset exceeds 2,
            // the size at which Subdivide stopped storing vertices.
            if (second.Subtract(third).Length > 2d) {
                Size2 firstSecond = first.Add(second).ShiftRight(1);
                Size2 secondThird = second.Add(third).ShiftRight(1);
                Size2 thirdFirst = third.Add(first).ShiftRight(1);
                // A weight above 0.5 puts the hit in that corner's child. When no weight does, the
                // middle child is tried with the same corner order as Subdivide's fourth call.
                if (weights.X > 0.5) {
                    if (TryLocate(direction, first, firstSecond, thirdFirst, out result)) {
                        return true;
                    }
                } else if (weights.Y > 0.5) {
                    if (this.TryLocate(direction, firstSecond, second, secondThird, out result)) {
                        return true;
                    }
                } else if (weights.Z > 0.5) {
                    if (this.TryLocate(direction, thirdFirst, secondThird, third, out result)) {
                        return true;
                    }
                } else if (this.TryLocate(direction, secondThird, thirdFirst, firstSecond, out result)) {
                    return true;
                }
            } else {
                // At level 2, grid position 3 on an axis gives 3/(4/180) − 90 = 45.
                result = new Point2(weights.Blend(first.Width, second.Width, third.Width)
                  / cellsPerDegree - 90d, weights.Blend(first.Height, second.Height,
                    third.Height) / cellsPerDegree - 90d);
                return true;
            }
        }

        result = Point2.Empty;
        return false;
    }

    /// <summary>
    /// Splits a spherical triangle and its grid triangle at edge midpoints in step, normalizing
    /// each new vertex back onto the unit sphere. The four children use the same corner order as
    /// TryLocate's descent. When the second-to-third cell offset has Length exactly 2, only the
    /// second corner is stored.
    /// </summary>
    private void Subdivide(Vector3 first, Vector3 second, Vector3 third, Size2 firstCell, Size2 secondCell,
      Size2 thirdCell)
    {
        if (secondCell.Subtract(thirdCell).Length != 2d) {
            Vector3 firstSecond = first.Add(second).Normalize();
            Vector3 secondThird = second.Add(third).Normalize();
            Vector3 thirdFirst = third.Add(first).Normalize();
            // ShiftRight(1) halves the summed cell coordinates to give the grid midpoint; the
            // halving is exact while the summed coordinates are even.
            Size2 firstSecondCell = firstCell.Add(secondCell).ShiftRight(1);
            Size2 secondThirdCell = secondCell.Add(thirdCell).ShiftRight(1);
            Size2 thirdFirstCell = thirdCell.Add(firstCell).ShiftRight(1);
            this.Subdivide(first, firstSecond, thirdFirst, firstCell, firstSecondCell, thirdFirstCell);
            this.Subdivide(firstSecond, second, secondThird, firstSecondCell, secondCell, secondThirdCell);
            this.Subdivide(thirdFirst, secondThird, third, thirdFirstCell, secondThirdCell, thirdCell);
            this.Subdivide(secondThird, thirdFirst, firstSecond, secondThirdCell, thirdFirstCell, firstSecondCell);
            return;
        }

        SetVertex(secondCell.Width, secondCell.Height, second);
    }
}
