/*
 * Presents a source heightmap at a finer resolution, scaled by a whole factor. Cells that fall
 * exactly on source cells are read through, and cells between them come from cubic interpolation
 * of 4 or 4×4 neighbouring source samples using 16-bit fixed-point fractions. The constructor
 * derives the shift, mask and fraction shifts that `SampleCell`, `PrepareNodes` and `DrawTileInto`
 * share. Tile requests, region-mode queries and drawing at coarse enough scales are converted to
 * source coordinates and forwarded. `Repeat`, `Crop` and `WithOptions` build their result from the
 * source and dispose this layer.
 */
using System;

/// <summary>
/// Heightmap layer that upsamples another heightmap layer by a power of two.
/// </summary>
internal sealed class ScaledHeightmap : HeightmapBase {
    /// <summary>
    /// `fractionShiftLeft` and `fractionShiftRight` turn (coordinate &amp; fractionMask) into a
    /// 16-bit fraction. With factor 4 they are 14 and 0, so offsets 1, 2 and 3 become 16384, 32768
    /// and 49152; at most one of the two shifts is non-zero.
    /// </summary>
    private readonly Int32 fractionShiftLeft;
    private readonly Int32 fractionShiftRight;
    private readonly Int32 fractionMask;
    /// <summary>
    /// Largest source column and row, used by `ToEdge` to clamp flat coordinates; `maxX` is also
    /// the face size passed for cubemaps.
    /// </summary>
    private readonly Int32 maxX;
    private readonly Int32 maxY;
    private readonly Int32 levelShift;

    /// <summary>
    /// Obtains the configuration value that describes this layer.
    /// </summary>
    /// <returns>The configuration value.</returns>
    public override ConfigValue ToConfig() {
        return HeightmapFactory.Serializer.GetInstance().ScaleOp.Prototype().NewInstance().SetChild("heightmap", Source.ToConfig()).SetLong("size", (Int64)Size).Resolve(this);
    }

    /// <summary>
    /// Obtains the georeference of the scaled layer.
    /// </summary>
    /// <value>The georeference.</value>
    public override Raster Georeference {
        get {
            Raster foo;
            if ((foo = Source.Source) == null) {
                return null;
            }
            // The source georeference is scaled by 1 / 2^levelShift, so with `levelShift` 2 each
            // cell of this layer spans a quarter of a source cell.
            return foo.ScaleUniform(1.0 / (1 << levelShift)).WithResolution(CubeSize);
        }
    }

    /// <summary>
    /// Indicates whether the layer is fixed.
    /// </summary>
    /// <value>Always <c>true</c>.</value>
    public override Boolean IsOpen {
        get {
            return true;
        }
    }

    /// <summary>
    /// Forwards a tile request to the source layer in its own coordinates.
    /// </summary>
    /// <param name="change">The requested region.</param>
    public override void RequestTiles(RegionChange change) {
        CubemapRect rect = change.Region;
        // The region grows by two cells on the left and top and by three in width and height. It
        // is then scaled by `ScaleByPowerOfTwo(levelShift)`, and flat layers are clipped to this
        // layer's width and height.
        rect = new CubemapRect(rect.Left - 2, rect.Top - 2, rect.Width + 3, rect.Height + 3, rect.Face).ScaleByPowerOfTwo(levelShift);
        if (Topology == SwitchState.Flat) {
            rect = rect.Clip(Width, Height);
        }
        base.RequestTiles(new RegionChange(this, rect));
    }

    public override ILayerCanvas Repeat(Int32 lod) {
        // Sizes below 257 are raised to 257. A different size replaces this layer with the source
        // repeated at that size, and this layer is disposed, so callers must not use it
        // afterwards.
        lod = MathUtil.Max(257, lod);
        if (lod == Size) {
            return this;
        }
        ILayerCanvas layer = Source.Acquire();
        Dispose();
        return layer.Repeat(lod);
    }

    public override ILayerCanvas Crop(Int32 x, Int32 y, Boolean swap) {
        if (SourceBase.IsCompatible(x, y, Flags)) {
            return this;
        }
        // The finally block disposes this layer even if cropping the source throws. The cropped
        // source is brought back to this layer's size.
        try {
            return Source.Acquire().Crop(x, y, swap).Repeat(Size);
        } finally {
            Dispose();
        }
    }

    protected override void DrawTileInto(CubemapRect rect, Int32 scale, HeightmapRegion target, Int32 targetX, Int32 targetY, Int32 width, Int32 height, BufferOptions mode, Boolean flip) {
        // When the drawing scale is at least the upsampling factor, no interpolation is needed and
        // the source draws the rectangle directly, scaled down by `levelShift`.
        if (scale >> levelShift >= 1) {
            Source.Clone(rect.ScaleByPowerOfTwo(-levelShift), mode, scale >> levelShift, target, targetX, targetY, flip);
            return;
        }
        Int32 step = fractionMask + 1;
        // `FloorDiv` rounds negative coordinates down, so a left edge of -3 with step 4 maps to
        // source cell -1 rather than 0.
        Int32 left = MathUtil.FloorDiv(rect.Left, step);
        Int32 top = MathUtil.FloorDiv(rect.Top, step);
        // One source cell before and two after the covered range are fetched, because each cubic
        // sample reads neighbours from -1 to +2.
        CubemapRect sourceRect = CubemapRect.FromCorners(left - 1, top - 1, MathUtil.FloorDiv(rect.Right, step) + 2, MathUtil.FloorDiv(rect.Bottom, step) + 2, rect.Face);
        HeightmapRegion region = Source.Clone(sourceRect, mode, 1, null, 0, 0, false);
        region.RestrictTo(Source, sourceRect, 1);
        left <<= levelShift;
        top <<= levelShift;
        // Each source cell expands to `count` target pixels per axis; with `levelShift` 2, scale 1
        // gives 4 and scale 2 gives 2.
        Int32 count = (1 << levelShift) / scale;
        for (Int32 ty = top; ty <= rect.Bottom; ty += step) {
            Int32 row = (ty - rect.Top) / scale;
            Int32 rowEnd = MathUtil.Min(height - 1, row + count - 1);
            Int32 skipY;
            // A source cell starting above the target is clipped: its first `skipY` rows are
            // skipped, and the clipped end stays within `height - 1`.
            if (row < 0) {
                skipY = -row;
                row = 0;
            } else {
                skipY = 0;
            }
            for (Int32 tx = left; tx <= rect.Right; tx += step) {
                Int32 column = (tx - rect.Left) / scale;
                Int32 columnEnd = MathUtil.Min(width - 1, column + count - 1);
                Int32 skipX;
                // The same clipping is applied horizontally against the target's left edge and
                // `width - 1`.
                if (column < 0) {
                    skipX = -column;
                    column = 0;
                } else {
                    skipX = 0;
                }
                region.CopyRegion(region.Offset((tx - left) >> levelShift, (ty - top) >> levelShift), target, targetX + column, targetY + row, columnEnd - column + 1, rowEnd - row + 1, skipX, skipY, count, flip);
            }
        }
        region.Recycle();
    }

    protected override Sample SampleCell(Int32 x, Int32 y, Int32 z) {
        CubeCoord coord = ToCubeCoord(x, y, z);
        // `fx` and `fy` are the 16-bit fractional positions within a source cell; both zero means
        // the cell lies exactly on a source sample.
        Int32 fx = (coord.X & fractionMask) << fractionShiftLeft >> fractionShiftRight;
        Int32 fy = (coord.Y & fractionMask) << fractionShiftLeft >> fractionShiftRight;
        if (fx == 0 && fy == 0) {
            return Source.GetAt(x >> levelShift, y >> levelShift, z >> levelShift);
        }
        Int32 cx = coord.X >> levelShift;
        Int32 cy = coord.Y >> levelShift;
        Sample s00, s01, s02, s03;
        Int32 coverage, displacement, elevation;
        Int64 texture, material;
        if (fx != 0 && fy != 0) {
            Sample s10, s11, s12, s13, s20, s21, s22, s23, s30, s31, s32, s33;
            // Both fractions non-zero: a 4×4 block is interpolated along x for each of the four
            // rows, and those four results are then interpolated along y.
            Source.SampleBlock(cx, cy, coord.Face, out s00, out s01, out s02, out s03, out s10, out s11, out s12, out s13, out s20, out s21, out s22, out s23, out s30, out s31, out s32, out s33);
            coverage = InterpolationFilters.CubicInterpolate(
                InterpolationFilters.CubicInterpolate(s00.Coverage, s01.Coverage, s02.Coverage, s03.Coverage, fx),
                InterpolationFilters.CubicInterpolate(s10.Coverage, s11.Coverage, s12.Coverage, s13.Coverage, fx),
                InterpolationFilters.CubicInterpolate(s20.Coverage, s21.Coverage, s22.Coverage, s23.Coverage, fx),
                InterpolationFilters.CubicInterpolate(s30.Coverage, s31.Coverage, s32.Coverage, s33.Coverage, fx), fy);
            // Displacement and elevation are passed the interpolated coverage before it is
            // clamped, so clamping affects only the stored coverage.
            displacement = Sample.ScaleBound(coverage, InterpolationFilters.CubicInterpolate(
                InterpolationFilters.CubicInterpolate(s00.Displacement, s01.Displacement, s02.Displacement, s03.Displacement, fx),
                InterpolationFilters.CubicInterpolate(s10.Displacement, s11.Displacement, s12.Displacement, s13.Displacement, fx),
                InterpolationFilters.CubicInterpolate(s20.Displacement, s21.Displacement, s22.Displacement, s23.Displacement, fx),
                InterpolationFilters.CubicInterpolate(s30.Displacement, s31.Displacement, s32.Displacement, s33.Displacement, fx), fy));
            elevation = Sample.ScaleBound(coverage, InterpolationFilters.CubicInterpolate(
                InterpolationFilters.CubicInterpolate(s00.Elevation, s01.Elevation, s02.Elevation, s03.Elevation, fx),
                InterpolationFilters.CubicInterpolate(s10.Elevation, s11.Elevation, s12.Elevation, s13.Elevation, fx),
                InterpolationFilters.CubicInterpolate(s20.Elevation, s21.Elevation, s22.Elevation, s23.Elevation, fx),
                InterpolationFilters.CubicInterpolate(s30.Elevation, s31.Elevation, s32.Elevation, s33.Elevation, fx), fy));
            coverage = MathUtil.Clamp(coverage, 0, 1073741823);
            texture = InterpolationFilters.CubicInterpolate(
                InterpolationFilters.CubicInterpolate(s00.Texture, s01.Texture, s02.Texture, s03.Texture, fx),
                InterpolationFilters.CubicInterpolate(s10.Texture, s11.Texture, s12.Texture, s13.Texture, fx),
                InterpolationFilters.CubicInterpolate(s20.Texture, s21.Texture, s22.Texture, s23.Texture, fx),
                InterpolationFilters.CubicInterpolate(s30.Texture, s31.Texture, s32.Texture, s33.Texture, fx), fy);
            material = MaterialMath.MixFour(
                MaterialMath.MixFour(s00.Material, s01.Material, s02.Material, s03.Material, fx),
                MaterialMath.MixFour(s10.Material, s11.Material, s12.Material, s13.Material, fx),
                MaterialMath.MixFour(s20.Material, s21.Material, s22.Material, s23.Material, fx),
                MaterialMath.MixFour(s30.Material, s31.Material, s32.Material, s33.Material, fx), fy);
        } else {
            // With only one fraction non-zero, four samples along that axis are used. For a
            // column, `fx` takes `fy`'s value so the same one-dimensional code below serves both
            // axes.
            if (fx == 0) {
                Source.SampleColumn(cx, cy, coord.Face, out s00, out s01, out s02, out s03);
                fx = fy;
            } else {
                Source.SampleRow(cx, cy, coord.Face, out s00, out s01, out s02, out s03);
            }
            coverage = InterpolationFilters.CubicInterpolate(s00.Coverage, s01.Coverage, s02.Coverage, s03.Coverage, fx);
            displacement = Sample.ScaleBound(coverage, InterpolationFilters.CubicInterpolate(s00.Displacement, s01.Displacement, s02.Displacement, s03.Displacement, fx));
            elevation = Sample.ScaleBound(coverage, InterpolationFilters.CubicInterpolate(s00.Elevation, s01.Elevation, s02.Elevation, s03.Elevation, fx));
            coverage = MathUtil.Clamp(coverage, 0, 1073741823);
            texture = InterpolationFilters.CubicInterpolate(s00.Texture, s01.Texture, s02.Texture, s03.Texture, fx);
            material = MaterialMath.MixFour(s00.Material, s01.Material, s02.Material, s03.Material, fx);
        }
        return new Sample(elevation, texture, material, coverage, displacement);
    }

    /// <summary>
    /// Works in two passes over a reused `HeightmapMeshBuffers`. The first pass writes, per vertex,
    /// a code followed by the indices of the source vertices it needs. The second pass decodes
    /// those codes after all distinct source vertices have been sampled in one call.
    /// </summary>
    protected override void PrepareNodes(Edge[] vertices, Int32 count, ChannelIndex index, BufferOptions mode) {
        HeightmapMeshBuffers buffers;
        if ((buffers = index.Pool as HeightmapMeshBuffers) == null) {
            index.Pool = buffers = new HeightmapMeshBuffers();
        }
        buffers.indices.Clear();
        buffers.vertices.Clear();
        buffers.lookup.Clear();
        // Source cell coordinates are shifted left by `levelShift` + `TileShift`, reversing the
        // `>> TileShift` and `>> levelShift` applied to the incoming vertices.
        Int32 shift = levelShift + TileShift;
        for (Int32 i = 0; i < count; i++) {
            CubeCoord coord = ToCubeCoord(vertices[i].X >> TileShift, vertices[i].Y >> TileShift, vertices[i].Z >> TileShift);
            Int32 cx = coord.X >> levelShift;
            Int32 cy = coord.Y >> levelShift;
            Int32 fx = (coord.X & fractionMask) << fractionShiftLeft >> fractionShiftRight;
            Int32 fy = (coord.Y & fractionMask) << fractionShiftLeft >> fractionShiftRight;
            // Codes: 0 is followed by one index. A single fraction is followed by four indices
            // starting one cell before. `fy << 16 | fx` is followed by sixteen indices in row
            // order. Fractions stay below 65536, so each fits in 16 bits.
            if (fx == 0 && fy == 0) {
                buffers.indices.Add(0);
                buffers.AddVertex(ToEdge(cx, cy, coord.Face).ShiftLeft(shift));
            } else if (fx == 0) {
                buffers.indices.Add(fy);
                cy--;
                // Neighbours one cell beyond the edge are fine on flat layers, because `ToEdge`
                // clamps them to the border.
                for (Int32 k = 0; k < 4; k++) {
                    buffers.AddVertex(ToEdge(cx, cy + k, coord.Face).ShiftLeft(shift));
                }
            } else if (fy == 0) {
                buffers.indices.Add(fx);
                cx--;
                for (Int32 k = 0; k < 4; k++) {
                    buffers.AddVertex(ToEdge(cx + k, cy, coord.Face).ShiftLeft(shift));
                }
            } else {
                buffers.indices.Add(fy << 16 | fx);
                cx--;
                cy--;
                for (Int32 r = 0; r < 4; r++) {
                    for (Int32 c = 0; c < 4; c++) {
                        buffers.AddVertex(ToEdge(cx + c, cy + r, coord.Face).ShiftLeft(shift));
                    }
                }
            }
        }
        // All distinct source vertices are sampled in a single `SetFromArray` call; the codes then
        // refer into these samples by index.
        ChannelIndex samples = buffers.GetBuffer(buffers.vertices.Count, mode);
        Source.SetFromArray(buffers.vertices.Items, buffers.vertices.Count, samples, mode);
        Int32[] codes = buffers.indices.Items;
        Int32 position = 0;
        for (Int32 i = 0; i < count; i++) {
            Int32 code = codes[position++];
            if (code == 0) {
                index.Assign(i, samples.Fetch(codes[position++]), mode);
            } else {
                // Zero upper bits mean one fraction and four samples; otherwise both fractions and
                // sixteen samples. `position` advances past exactly the indices written for that
                // vertex.
                Int32 fy = code >> 16 & 65535;
                code &= 65535;
                if (fy == 0) {
                    index.BlendInto(i, samples, codes, position, mode, code);
                    position += 4;
                } else {
                    index.BlendIntoScaled(i, samples, codes, position, mode, code, fy);
                    position += 16;
                }
            }
        }
    }

    protected override MirrorMode GetRegionMode(CubemapRect rect, MirrorMode mode) {
        // Left and top round down and right and bottom round up to source cells. With `levelShift`
        // 2, columns 5 to 10 become source columns 1 to 3.
        Int32 round = (1 << levelShift) - 1;
        Int32 left = rect.Left >> levelShift;
        Int32 top = rect.Top >> levelShift;
        Int32 right = (rect.Right + round) >> levelShift;
        Int32 bottom = (rect.Bottom + round) >> levelShift;
        if (left > right || top > bottom) {
            return MirrorMode.Empty;
        }
        CubemapRect scaled = CubemapRect.FromCorners(left, top, right, bottom, rect.Face);
        return Source.Mirror(scaled, mode);
    }

    protected override ILayerCanvas WithOptions(BufferOptions mode) {
        // The replacement wraps the source with the new options at the same size, and this layer
        // is disposed.
        ScaledHeightmap result = new ScaledHeightmap(Size, Source.Acquire().WithOptions(mode));
        Dispose();
        return result;
    }

    internal ScaledHeightmap(Int32 size, [Borrowed] ILayerCanvas source) : base(source) {
        // The factor is the ratio of cell spans: a source count of 257 and size 1025 give 1024 /
        // 256 = 4, shift 2 and mask 3.
        Int32 factor = (size - 1) / (source.Count - 1);
        Int32 shift = MathUtil.Log2(factor);
        this.levelShift = shift;
        this.fractionMask = factor - 1;
        Int32 left, right;
        // For shifts above 16 the fraction must be shifted right instead of left, so the negative
        // left shift becomes the right shift.
        if ((left = 16 - shift) < 0) {
            right = -left;
            left = 0;
        } else {
            right = 0;
        }
        this.fractionShiftLeft = left;
        this.fractionShiftRight = right;
        this.maxX = source.Depth - 1;
        this.maxY = source.Width - 1;
        if (source.State == SwitchState.Flat) {
            // A flat layer gets (Depth - 1) * factor + 1 by (Width - 1) * factor + 1 cells, so 257
            // becomes 1025 with factor 4; cubemaps use the given size.
            this.Initialize(SwitchState.Flat, 0, (source.Depth - 1) * factor + 1, (source.Width - 1) * factor + 1);
            return;
        }
        this.Initialize(SwitchState.Cubemap, size, 0, 0);
    }

    private CubeCoord ToCubeCoord(Int32 x, Int32 y, Int32 z) {
        if (!IsCubemap) {
            return new CubeCoord(x, y, Orientation.None);
        }
        return CubemapMath.IntPointToCubeCoord(x, y, z, CubeSize);
    }

    private Edge ToEdge(Int32 x, Int32 y, Orientation face) {
        if (IsCubemap) {
            return CubemapMath.FaceToVector(x, y, face, maxX);
        }
        // Flat coordinates are clamped to the source bounds, so neighbour lookups past an edge
        // repeat the border cell.
        if (x < 0) {
            x = 0;
        } else if (x > maxX) {
            x = maxX;
        }
        if (y < 0) {
            y = 0;
        } else if (y > maxY) {
            y = maxY;
        }
        return new Edge(x, y, 0);
    }
}
