/*
 * Collects color samples with positive weights and lazily derives the weighted centroid, principal
 * axes, an axis-aligned box, a box aligned with those axes and an approximate bounding sphere.
 * Each result is cached behind its own bit in flags (2 box, 4 oriented bounds, 8 sphere, 16
 * centroid, 32 axes). AddSample and Reset set flags to 0, so the next call to any getter
 * recomputes. GetBounds calls GetAxis, which calls GetCentroid, so asking for oriented bounds
 * refreshes those caches too. Samples are stored without their weights: weights affect only the
 * centroid, while the covariance and every bound treat each sample equally.
 */
using tpl_int = System.Int32;

/// <summary>Accumulator of weighted color samples that derives their centroid, principal axes, bounding box and bounding sphere.</summary>
internal sealed class WeightedColorSet {
  private Bounds32 box;
  private Bounds bounds;
  private Bounds3 sphere;
  private tpl_int flags;
  private Vector3 centroid;
  private readonly ArrayList<Vector3> samples;
  private readonly Vector3[] axes;
  /// <summary>
  /// This is a row-major 3x3 buffer that accumulates the Jacobi rotations; it is allocated on first
  /// use and reused afterwards, and its columns end up as the principal axes.
  /// </summary>
  private double[] rotation;
  private Vector3 weightedSum;
  private double totalWeight;

  public WeightedColorSet() {
    box = Bounds32.Zero;
    bounds = Bounds.Empty;
    sphere = Bounds3.Zero;
    centroid = Vector3.Zero;
    weightedSum = Vector3.Zero;
    axes = new Vector3[3];
    samples = new ArrayList<Vector3>(12);
  }

  /// <summary>Accumulates a color sample and its weight.</summary>
  /// <param name="color">A color sample.</param>
  /// <param name="weight">A relative weight for the sample compared to other samples.</param>
  public void AddSample(Vector3 color, double weight = 1d) {
    // Undefined colors and weights that are not positive are dropped without invalidating any
    // cache.
    if (color.IsUndefined || !MathUtil.IsPositive(weight)) return;
    flags = 0;
    samples.Add(color);
    weightedSum = weightedSum.Add(color.Multiply(weight));
    totalWeight += weight;
  }
  /// <summary>Accumulates a color sample and its weight.</summary>
  /// <param name="x">The first color component.</param>
  /// <param name="y">The second color component.</param>
  /// <param name="z">The third color component.</param>
  /// <param name="weight">A relative weight for the sample compared to other samples.</param>
  public void AddSampleXyz(
    double x, double y, double z, double weight = 1d
  ) {
    AddSample(new Vector3(x, y, z), weight);
  }

  /// <summary>Returns the axis-aligned box that holds all samples.</summary>
  public Bounds32 GetTransform() {
    if ((flags & 2) == 0) {
      flags |= 2;
      // The box starts inverted so the first Include sets it; with no samples the inverted box is
      // returned as is.
      box = Bounds32.Inverted;
      tpl_int count = samples.Count;
      Vector3[] items = samples.Items;
      for (tpl_int i = 0; i < count; i++) {
        box = box.Include(items[i]);
      }
    }
    return box;
  }

  /// <summary>Returns the box, aligned with the principal axes, that holds all samples.</summary>
  public Bounds GetBounds() {
    if ((flags & 4) == 0) {
      flags |= 4;
      Vector3 axis0 = GetAxis(0);
      Vector3 axis1 = GetAxis(1);
      Vector3 axis2 = GetAxis(2);
      Bounds32 local = Bounds32.Inverted;
      tpl_int count = samples.Count;
      Vector3[] items = samples.Items;
      // The basis columns are the principal axes, and the inverse maps each sample into that frame
      // so an axis-aligned box can be fitted there.
      Matrix3 basis = Matrix3.FromAxes(axis0, axis1, axis2, 1);
      Matrix3 inverse = basis.Inverse;
      for (tpl_int i = 0; i < count; i++) {
        local = local.Include(inverse.Transform(items[i]));
      }
      // The local box center is mapped back to color space as the translation, and each axis is
      // scaled by the local box size along it to form the linear part.
      bounds = Bounds.FromMatrix(Matrix42.FromTranslation(basis.TransformXyz(local.CenterX, local.CenterY, local.CenterZ)).WithLinear(MatrixCodec.ToAffine(basis.Multiply(Matrix3.Diagonal(local.SizeX, local.SizeY, local.SizeZ)))));
    }
    return bounds;
  }

  /// <summary>Returns an approximate sphere that holds all samples.</summary>
  public Bounds3 GetBoundingSphere() {
    if ((flags & 8) == 0) {
      flags |= 8;
      if (samples.Count == 0) {
        sphere = Bounds3.Empty;
      }
      else if (samples.Count == 1) {
        sphere = new Bounds3(samples.GetAt(0), 0d);
      }
      else if (samples.Count == 2) {
        Vector3 a = samples.GetAt(0);
        Vector3 b = samples.GetAt(1);
        sphere = new Bounds3(a.Add(b).Divide(2d), a.Subtract(b).Length / 2d);
      }
      else {
        tpl_int first, second;
        // The starting diameter is found by taking the sample farthest from sample 0, then the
        // sample farthest from that one.
        Vector3 p0 = samples.GetAt(first = FindFarthest(0));
        Vector3 p1 = samples.GetAt(second = FindFarthest(first));
        Vector3 center = p0.Add(p1).Divide(2d);
        double radius = p0.Subtract(p1).Length / 2d;
        Deque<int> pending = new Deque<int>(samples.Count - 2);
        for (tpl_int i = 0; i < samples.Count; i++) {
          if (i != first && i != second) pending.AddLast(i);
        }
        // The most recently absorbed point lies on the new surface, so it is skipped for one pass;
        // otherwise rounding could pick it again.
        tpl_int last = -1;
        while (pending.Count > 0) {
          tpl_int farIndex = -1;
          Vector3 farPoint = Vector3.Zero;
          double farDistance = 0d;
          tpl_int remaining = pending.Count;
          for (tpl_int j = 0; j < remaining; j++) {
            tpl_int index;
            // Each pass drains the queue once and puts back only points that are not strictly
            // inside.
            if ((index = pending.RemoveFirst()) != last) {
              Vector3 point = samples.GetAt(index);
              double distance = point.Subtract(center).Length;
              // Dropped points stay inside for good, because each update yields a sphere that
              // contains the previous one.
              if (!(distance < radius)) {
                pending.AddLast(index);
                if (!(distance < farDistance)) {
                  farIndex = index;
                  farPoint = point;
                  farDistance = distance;
                }
              }
            }
          }
          // When no pending point lies outside the sphere, the sphere is final.
          if (farIndex < 0) break;
          last = farIndex;
          // For radius 1 and a point at distance 3, shift is (1-1/3)/2 = 1/3, so the center moves
          // a third of the way toward the point and the radius becomes 2, which puts the point on
          // the surface.
          double shift = (1d - radius / farDistance) / 2d;
          center = center.Multiply(1d - shift).Add(farPoint.Multiply(shift));
          radius = (radius + farDistance) / 2d;
        }
        sphere = new Bounds3(center, radius);
      }
    }
    return sphere;
  }

  /// <summary>Removes all samples.</summary>
  public void Reset() {
    flags = 0;
    samples.Clear();
    weightedSum = Vector3.Zero;
    totalWeight = 0d;
  }

  /// <summary>Returns the weighted mean of all samples, or an undefined vector if there is none.</summary>
  public Vector3 GetCentroid() {
    if ((flags & 16) == 0) {
      flags |= 16;
      // Because AddSample accepts only positive weights, totalWeight is above zero whenever any
      // sample exists.
      centroid = samples.Count == 0 || totalWeight == 0d
        ? Vector3.Undefined
        : weightedSum.Divide(totalWeight);
    }
    return centroid;
  }

  /// <summary>Returns a principal axis of the samples, ordered by descending variance.</summary>
  /// <param name="index">The index of the axis, from <c>0</c> to <c>2</c>.</param>
  public Vector3 GetAxis(tpl_int index) {
    if ((flags & 32) == 0) {
      flags |= 32;
      tpl_int count = samples.Count;
      Vector3[] items = samples.Items;
      Vector3 center = GetCentroid();
      // Covariance terms are taken about the weighted centroid but averaged over the sample count,
      // so every sample has equal influence.
      double xx = 0d, xy = 0d, xz = 0d, yy = 0d, yz = 0d, zz = 0d;
      for (tpl_int i = 0; i < count; i++) {
        Vector3 d = items[i].Subtract(center);
        xx += d.X * d.X;
        xy += d.X * d.Y;
        xz += d.X * d.Z;
        yy += d.Y * d.Y;
        yz += d.Y * d.Z;
        zz += d.Z * d.Z;
      }
      xx /= count;
      yy /= count;
      zz /= count;
      xy /= count;
      xz /= count;
      yz /= count;
      if (rotation == null) rotation = new double[9];
      double[] r = rotation;
      r[0] = 1d; r[1] = 0d; r[2] = 0d;
      r[3] = 0d; r[4] = 1d; r[5] = 0d;
      r[6] = 0d; r[7] = 0d; r[8] = 1d;
      // These are cyclic Jacobi sweeps over the three off-diagonal terms, at most 32 of them,
      // stopping once all terms fall below 1e-10.
      for (tpl_int iteration = 0; iteration < 32; iteration++) {
        if (MathUtil.Abs(xy) < 1e-10 && MathUtil.Abs(xz) < 1e-10 && MathUtil.Abs(yz) < 1e-10) break;
        double theta, theta2, sum, t, c, s, tmp;
        if (xy != 0d) {
          theta = (yy - xx) * 0.5 / xy;
          theta2 = theta * theta;
          sum = theta2 + 1d;
          // t is the tangent of the smaller rotation angle; when theta squared swamps the 1, it
          // falls back to 0.5/theta to avoid cancellation. For theta 0, t is 1, a 45 degree turn
          // with c and s both 1/sqrt(2).
          t = sum != theta2 ? (theta < 0d ? -1d : 1d) * (MathUtil.Sqrt(sum) - MathUtil.Abs(theta)) : 0.5 / theta;
          c = 1d / MathUtil.Sqrt(t * t + 1d);
          s = c * t;
          // The rotation moves weight between the two diagonal terms, zeroes the chosen
          // off-diagonal term and mixes the other two off-diagonal terms.
          xx -= t * xy;
          yy += t * xy;
          xy = 0d;
          tmp = c * xz - s * yz;
          yz = s * xz + c * yz;
          xz = tmp;
          // Columns 0 and 1 of the accumulated rotation are rotated in every row.
          for (tpl_int row = 0; row < 3; row++) {
            tpl_int i0 = row * 3;
            tpl_int i1 = i0 + 1;
            tmp = c * r[i0] - s * r[i1];
            r[i1] = s * r[i0] + c * r[i1];
            r[i0] = tmp;
          }
        }
        if (xz != 0d) {
          theta = (zz - xx) * 0.5 / xz;
          theta2 = theta * theta;
          sum = theta2 + 1d;
          t = sum != theta2 ? (theta < 0d ? -1d : 1d) * (MathUtil.Sqrt(sum) - MathUtil.Abs(theta)) : 0.5 / theta;
          c = 1d / MathUtil.Sqrt(t * t + 1d);
          s = c * t;
          xx -= t * xz;
          zz += t * xz;
          xz = 0d;
          tmp = c * xy - s * yz;
          yz = s * xy + c * yz;
          xy = tmp;
          for (tpl_int row = 0; row < 3; row++) {
            tpl_int i0 = row * 3;
            tpl_int i2 = i0 + 2;
            tmp = c * r[i0] - s * r[i2];
            r[i2] = s * r[i0] + c * r[i2];
            r[i0] = tmp;
          }
        }
        if (yz != 0d) {
          theta = (zz - yy) * 0.5 / yz;
          theta2 = theta * theta;
          sum = theta2 + 1d;
          t = sum != theta2 ? (theta < 0d ? -1d : 1d) * (MathUtil.Sqrt(sum) - MathUtil.Abs(theta)) : 0.5 / theta;
          c = 1d / MathUtil.Sqrt(t * t + 1d);
          s = c * t;
          yy -= t * yz;
          zz += t * yz;
          yz = 0d;
          tmp = c * xy - s * xz;
          xz = s * xy + c * xz;
          xy = tmp;
          for (tpl_int row = 0; row < 3; row++) {
            tpl_int i1 = row * 3 + 1;
            tpl_int i2 = i1 + 1;
            tmp = c * r[i1] - s * r[i2];
            r[i2] = s * r[i1] + c * r[i2];
            r[i1] = tmp;
          }
        }
      }
      axes[0] = new Vector3(r[0], r[3], r[6]).Normalize();
      axes[1] = new Vector3(r[1], r[4], r[7]).Normalize();
      axes[2] = new Vector3(r[2], r[5], r[8]).Normalize();
      // Axes are ordered by absolute eigenvalue, largest first. With eigenvalues 1, 3 and 2, the
      // first swap gives 2,3,1 and the second gives 3,2,1.
      if (MathUtil.Abs(xx) < MathUtil.Abs(zz)) {
        (xx, zz) = (zz, xx);
        (axes[0], axes[2]) = (axes[2], axes[0]);
      }
      if (MathUtil.Abs(xx) < MathUtil.Abs(yy)) {
        // Only yy needs the smaller value, because xx is not read after this point.
        yy = xx;
        (axes[0], axes[1]) = (axes[1], axes[0]);
      }
      if (MathUtil.Abs(yy) < MathUtil.Abs(zz)) {
        (axes[1], axes[2]) = (axes[2], axes[1]);
      }
    }
    return axes[index];
  }

  /// <summary>Returns the index of the sample farthest from the sample at <paramref name="index"/>.</summary>
  [HotPath] private tpl_int FindFarthest(tpl_int index) {
    Vector3 origin = samples.GetAt(index);
    double best = 0d;
    // Result starts at index, so a lone sample yields itself, and ties keep the earliest index.
    tpl_int result = index;
    for (tpl_int i = 0; i < samples.Count; i++) {
      if (i != index) {
        double distance;
        Vector3 offset = samples.GetAt(i);
        offset = offset.Subtract(origin);
        // Squared distances give the same ordering as distances, so no square root is needed.
        distance = offset.LengthSquared;
        if (distance > best) {
          best = distance;
          result = i;
        }
      }
    }
    return result;
  }
}
