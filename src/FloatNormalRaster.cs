using System.Runtime.CompilerServices;

/// <summary>Represents a 2D surface of RGB floating point values.</summary>
internal sealed class FloatNormalRaster : FloatSampleBuffer
{
    /// <summary>
    /// Normal components span -1 to 1 and map onto 0 to 0xffffff.
    /// </summary>
    public static readonly ColorMapping ValueRange = new ColorMapping(-1, 1, 0, 0xffffff);

    /// <summary>
    /// Initializes a new instance of this class with the specified number of rows and columns
    /// and three scalars per pixel.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    public FloatNormalRaster(int rowCount, int columnCount)
        : base(rowCount, columnCount, 3)
    {
        this.ColorMap = ValueRange;
    }

    /// <summary>
    /// Identifies the format of the pixel memory.
    /// </summary>
    public override RenderFlags2 Format
    {
        get { return RenderFlags2.Normal; }
    }

    /// <summary>
    /// Computes the surface normals of a cube face region from the given model and material.
    /// </summary>
    public void ComputeNormals(IMathModel scene, IElementSink properties, HeightmapRegion material, CubeCoord transform, int scale)
    {
        // The sign flips the normals when the scene axis is not Up.
        var sign = scene.Axis != Axis.Up ? -1 : 1;
        var integrator = new Integrator(scene, material.CurveMap);
        // The centre cell is evaluated first; its total becomes the reference subtracted from
        // every sample, which keeps the coordinates small.
        var centre = CubemapMath.FaceToCube(transform.X + ColumnCount / 2 * scale, transform.Y + RowCount / 2 * scale, transform.Face, scene.Layer.Extent);
        integrator.Evaluate(centre, material.GetCellAt(ColumnCount / 2, RowCount / 2));

        if (properties != null)
        {
            properties.Accept(integrator);
        }

        var reference = integrator.total;
        // The scratch buffer holds three floats per pixel in a dense layout of row times
        // ColumnCount plus column, times 3, with no pitch.
        var scratch = BlockCompressedLayer.Rent(ColumnCount, RowCount, 3);
        var f = scratch.Samples;
        // The trend buffer is rented only when the material or the properties request the trend
        // option.
        var useTrend = (material.Layers & BufferOptions.Trend) != 0 || properties != null && (properties.Options & BufferOptions.Trend) != 0;
        BlockCompressedLayer trendBuffer;
        float[] i;

        if (useTrend)
        {
            trendBuffer = BlockCompressedLayer.Rent(ColumnCount, RowCount, 1);
            i = trendBuffer.Samples;
        }
        else
        {
            trendBuffer = null;
            i = null;
        }

        for (var j = 0; j < RowCount; j++)
        {
            var k = j*ColumnCount;
            var l = k*3;

            for (var m = 0; m < ColumnCount; m++)
            {
                centre = CubemapMath.FaceToCube(transform.X + m*scale, transform.Y + j*scale, transform.Face, scene.Layer.Extent);
                integrator.Evaluate(centre, material.GetCellAt(m, j));

                if (properties != null)
                {
                    properties.Accept(integrator);
                }

                var n = integrator.total;
                // Positions are stored relative to reference, the centre sample.
                f[l] = (float) (n.X - reference.X);
                f[l + 1] = (float) (n.Y - reference.Y);
                f[l + 2] = (float) (n.Z - reference.Z);

                if (useTrend)
                {
                    i[k] = (float) integrator.trend;
                }

                k++;
                l += 3;
            }
        }

        // The first pass writes unit normals into Storage from the position differences.
        CrossNormals(f, sign);

        if (useTrend)
        {
            for (var j = 0; j < RowCount; j++)
            {
                var k = Offset(j);
                var l = j * ColumnCount;

                for (var m = 0; m < ColumnCount; m++)
                {
                    // Reads the normals from Storage through Offset while writing into the dense
                    // scratch array f.
                    var a0 = Storage[k++];
                    var a1 = Storage[k++];
                    var a2 = Storage[k++];
                    var a3 = i[l++];
                    var a4 = 3 * (j * ColumnCount + m);
                    // Each position is displaced along its normal by the trend amount, and a
                    // second cross pass builds the final normals.
                    f[a4] += a0 * a3;
                    f[a4 + 1] += a1 * a3;
                    f[a4 + 2] += a2 * a3;
                }
            }

            CrossNormals(f, sign);
        }

        // Both scratch buffers go back to their pool; h exists only when the trend option was
        // requested.
        scratch.MarkDirty();

        if (trendBuffer != null)
        {
            trendBuffer.MarkDirty();
        }
    }

    public void ComputeSecondDerivative(SignedIntRaster heightmap, AspectRatio scale)
    {
        var samples = heightmap.Samples;

        for (var i = 0; i < RowCount; i++)
        {
            // Top and bottom rows reuse themselves as a neighbour, and the factor n doubles there
            // to make up for the one-sided difference.
            var j = heightmap.Offset(i > 0 ? i - 1 : 0);
            var k = heightmap.Offset(i);
            var l = heightmap.Offset(i < RowCount - 1 ? i + 1 : RowCount - 1);

            var m = Offset(i);
            // For example, in row 0, j equals k, so n is twice the ratio.
            var n = scale.Ratio*((j == k || l == k) ? 2 : 1);
            // The first column uses a one-sided forward difference, doubled to match the
            // central-difference scale.
            var o = (samples[k + 1] - samples[k])*2*scale.Ratio;
            var p = (samples[l] - samples[j])*n;
            ++j;
            ++k;
            ++l;
            // The normal (-o, -p, 2) is scaled by 1 over its length; the z of 2 matches the
            // doubled differences.
            var q = 1/MathUtil.Sqrt(o*o + p*p + 4);
            Storage[m++] = (float) (-o*q);
            Storage[m++] = (float) (-p*q);
            Storage[m++] = (float) (2*q);

            // The inner columns use central differences. Rows need at least two columns, because
            // samples[k + 1] is read in the first column.
            for (var r = 1; r < ColumnCount - 1; ++r)
            {
                o = (samples[k + 1] - samples[k - 1])*scale.Ratio;
                p = (samples[l] - samples[j])*n;
                ++j;
                ++k;
                ++l;
                q = 1/MathUtil.Sqrt(o*o + p*p + 4);
                Storage[m++] = (float) (-o*q);
                Storage[m++] = (float) (-p*q);
                Storage[m++] = (float) (2*q);
            }

            // The last column uses a one-sided backward difference, doubled like the first column.
            o = (samples[k] - samples[k - 1])*2*scale.Ratio;
            p = (samples[l] - samples[j])*n;
            q = 1/MathUtil.Sqrt(o*o + p*p + 4);
            Storage[m++] = (float) (-o*q);
            Storage[m++] = (float) (-p*q);
            Storage[m] = (float) (2*q);
        }
    }

    /// <summary>
    /// Initializes the contents of this object using the provided source as the basis.
    /// </summary>
    /// <param name="targetRow">
    /// The zero-based index identifying the destination row to copy.
    /// </param>
    /// <param name="source">The source pixels.</param>
    public override void AssignRow(int targetRow, AudioChunk source)
    {
        var i = Offset(targetRow);
        var j = 0;

        for (var k = 0; k < ColumnCount; k++)
        {
            if (source.IsEmpty(k))
            {
                Storage[i++] = 0;
                Storage[i++] = 0;
                Storage[i++] = 0;
                // Empty pixels are written as a zero vector but still use four scanline slots.
                j += 4;
            }
            else
            {
                Storage[i] = ToFloat(source.Values[j++]);
                ++i;
                Storage[i] = ToFloat(source.Values[j++]);
                ++i;
                Storage[i] = ToFloat(source.Values[j++]);
                ++i;
                // The fourth scanline channel is skipped because normals hold only three
                // components.
                ++j;
            }
        }
    }

    /// <summary>
    /// Copies a specified row from this pixel object onto the specified destination sink scanline.
    /// </summary>
    /// <param name="sourceRow">
    /// The zero-based index identifying a single row to copy from this pixel object onto the 
    /// specified 'target' scanline.
    /// </param>
    /// <param name="target">
    /// The scanline onto which the content of the source pixel row are copied.
    /// </param>
    public override void ReplaceItem(int sourceRow, AudioChunk target)
    {
        // Same as Offset(sourceRow), spelled out with StartOffset and StrideBytes.
        var i = StartOffset + sourceRow*StrideBytes;
        var j = 0;

        for (var k = 0; k < ColumnCount; k++)
        {
            target.Values[j++] = ToInt(Storage[i]);
            ++i;
            target.Values[j++] = ToInt(Storage[i]);
            ++i;
            target.Values[j++] = ToInt(Storage[i]);
            ++i;
            // The fourth output channel is always full scale.
            target.Values[j++] = 0xffffff;
        }
    }

    /// <summary>
    /// Initializes a new instance of this type.
    /// </summary>
    /// <param name="rowCount">The number of rows to allocate in the pixels.</param>
    /// <param name="columnCount">The number of columns to allocate in the pixels.</param>
    /// <returns>The new instance.</returns>
    protected override SampleBuffer<float> CreateBuffer(int rowCount, int columnCount)
    {
        return new FloatNormalRaster(rowCount, columnCount);
    }

    /// <summary>
    /// Initializes a new instance of this object that wraps the storage of this instance.
    /// </summary>
    /// <param name="rowCount">The number of rows in the pixels.</param>
    /// <param name="columnCount">The number of columns in the pixels.</param>
    /// <param name="offsetRow">The initial row offset to propagate to the pixels.</param>
    /// <param name="pitch">The initial matrix pitch to propagate to the pixels.</param>
    /// <returns>The new instance.</returns>
    protected override SampleBuffer<float> CreateView(int rowCount, int columnCount, int offsetRow, int pitch)
    {
        return new FloatNormalRaster(rowCount, columnCount, offsetRow, pitch, Storage){ColorMap = ColorMap};
    }

    /// <summary>
    /// Renormalizes the normal vectors within the specified region.
    /// </summary>
    /// <param name="columnStart">The column index at which the region begins.</param>
    /// <param name="rowStart">The row index at which the region begins.</param>
    /// <param name="columnInterval">The number of columns in the region.</param>
    /// <param name="rowInterval">The number of rows in the region.</param>
    protected override void OnRegionChanged(int columnStart, int rowStart, int columnInterval, int rowInterval)
    {
        for (var i = 0; i < rowInterval; i++)
        {
            var j = Offset(columnStart, i + rowStart);

            for (var k = 0; k < columnInterval; k++)
            {
                var x = Storage[j];
                var y = Storage[j + 1];
                var z = Storage[j + 2];
                // Each vector is rescaled to unit length; the result for a zero vector depends on
                // InverseLength.
                var s = GeometryUtil.InverseLength(x, y, z);
                Storage[j++] = x*s;
                Storage[j++] = y*s;
                Storage[j++] = z*s;
            }
        }
    }

    private FloatNormalRaster(int rowCount, int columnCount, int offsetRow, int pitch, float[] pixels)
        : base(rowCount, columnCount, offsetRow, pitch, 3, pixels)
    {
        this.ColorMap = ValueRange;
    }

    private void CrossNormals([ArrayParam] float[] normals, float scale)
    {
        for (var i = 0; i < RowCount; i++)
        {
            var j = Offset(i);

            for (var k = 0; k < ColumnCount; k++)
            {
                // Neighbour indices are clamped at the edges, so border pixels use one-sided
                // differences.
                var v0x = MathUtil.Max(0, k - 1);
                var v0z = MathUtil.Min(ColumnCount - 1, k + 1);
                var v1x = MathUtil.Max(0, i - 1);
                var v1z = MathUtil.Min(RowCount - 1, i + 1);

                var v00 = 3*(i*ColumnCount + v0x);
                var v01 = 3*(i*ColumnCount + v0z);

                var l0 = normals[v01]   - normals[v00];
                var l1 = normals[v01+1] - normals[v00+1];
                var l2 = normals[v01+2] - normals[v00+2];

                v00 = 3*(v1x*ColumnCount + k);
                v01 = 3*(v1z*ColumnCount + k);
                var t0 = normals[v01]   - normals[v00];
                var t1 = normals[v01+1] - normals[v00+1];
                var t2 = normals[v01+2] - normals[v00+2];

                // The cross product of the horizontal and vertical differences gives the surface
                // normal.
                var i0 = l1*t2 - l2*t1;
                var i1 = l2*t0 - l0*t2;
                var i2 = l0*t1 - l1*t0;

                // Scaling to length scale makes the result a unit normal, flipped when scale is
                // -1; a zero-length cross product divides by zero.
                var n = scale/GeometryUtil.Length(i0, i1, i2);
                Storage[j++] = i0*n;
                Storage[j++] = i1*n;
                Storage[j++] = i2*n;
            }
        }
    }

    [HotPath]
    private float ToFloat(int value)
    {
        return (float) (value*MapScale.Factor + MapScale.Bias);
    }

    [HotPath]
    private int ToInt(float value)
    {
        return (int) MathUtil.Clamp(value*MapOffset.Factor + MapOffset.Bias + 0.5, 0, 0xffffff);
    }
}
