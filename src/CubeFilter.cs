/// <summary>
/// Holds weighted RGBA samples on the lattice of a cube's surface and filters them into per-face
/// images. Callers fill four parallel channel arrays through SetSample or SetSampleAt, which also
/// track the largest weight seen. BuildTransferTable then averages those samples for one face,
/// divides by that largest weight and writes packed colors into a ColorBuffer that it hands to a
/// SampleLevel. With allDirections set, each level in the NextLevel chain is built through
/// SampleFace, whose averaging box is clipped against all six faces' bounds. Otherwise only the
/// given level is built, with each pixel averaging a 2x2 block of lattice points found by
/// hand-written index arithmetic.
/// </summary>
internal sealed class CubeFilter
{
    /// <summary>
    /// Alpha for each lattice point, stored without the weight that scales the other three
    /// channels.
    /// </summary>
    readonly float[] alphaSamples;
    readonly float[] blueSamples;
    /// <summary>
    /// Lattice bounds of each face, indexed by the integer value of Orientation; SampleFace clips
    /// its averaging box against them.
    /// </summary>
    readonly CubeBounds[] faceBounds;
    readonly float[] greenSamples;
    /// <summary>
    /// Chooses how BuildTransferTable filters: sampling every level across all faces, or a single
    /// full-resolution 2x2 average per pixel.
    /// </summary>
    readonly bool allDirections;
    /// <summary>
    /// Largest weight passed to SetSample, or the value last set through MaxWeight; its reciprocal
    /// normalises every output color. It stays 0 until one of them sets it.
    /// </summary>
    float maxWeight;
    /// <summary>
    /// Highest lattice coordinate on each axis, one less than the constructor's size; it is also
    /// the width and height of the output buffer.
    /// </summary>
    readonly int maxCoord;
    /// <summary>
    /// Red for each lattice point, already multiplied by its weight; the four channel arrays are
    /// parallel and share one linear index.
    /// </summary>
    readonly float[] redSamples;

    public bool UsesAllDirections => this.allDirections;
    /// <summary>
    /// Write-only, and the only way to lower the normaliser, because SetSample only ever raises it.
    /// </summary>
    public float MaxWeight { set { this.maxWeight = value; } }
    /// <summary>
    /// Returns the size passed to the constructor.
    /// </summary>
    [Indexed] public int Size => this.maxCoord + 1;

    /// <summary>
    /// Every channel array gets CubeVertexCount(maxCoord) entries, and faceBounds is filled for
    /// enum values 0 to 5 so that SampleFace can index it with (int)face.
    /// </summary>
    public CubeFilter(int size, bool allDirections = false)
    {
        this.allDirections = allDirections;
        this.maxCoord = size - 1;
        int count = CubemapMath.CubeVertexCount(this.maxCoord);
        this.redSamples = new float[count];
        this.greenSamples = new float[count];
        this.blueSamples = new float[count];
        this.alphaSamples = new float[count];
        this.faceBounds = new CubeBounds[6];

        for (int i = 0; i < this.faceBounds.Length; ++i)
        {
            this.faceBounds[i] = CubemapMath.FaceBounds((Orientation)i, this.maxCoord);
        }
    }

    /// <summary>
    /// Returns the mean color of the lattice points inside a box that stands for pixel (x, y) of a
    /// levelSize-wide image of face.
    /// </summary>
    [HotPath]
    public Color SampleFace(int x, int y, Orientation face, int levelSize)
    {
        // Integer scale from the requested level to full resolution: with maxCoord 64 and
        // levelSize 16, step is 4, so x = 3 becomes 12. A levelSize above maxCoord gives step 0
        // and a single coordinate per axis, and a levelSize of 0 throws DivideByZeroException.
        var step = this.maxCoord / levelSize;
        x *= step;
        y *= step;
        int minX;
        int maxX;
        int minY;
        int maxY;
        int minZ;
        int maxZ;

        // Builds an inclusive box step wide on each axis. The face's own axis is pinned to a slab
        // at 0..step or maxCoord-step..maxCoord, and x and y fill the other two axes, mirrored as
        // maxCoord - x or maxCoord - y on some faces. For PositiveX in the example above, the box
        // is X 60..64, Y 4y..4y+4 and Z 12..16, which is up to 125 points.
        switch (face)
        {
            case Orientation.PositiveX:
                {
                    minX = (maxX = this.maxCoord) - step;
                    maxY = (minY = y) + step;
                    maxZ = (minZ = x) + step;
                    break;
                }
            case Orientation.NegativeX:
                {
                    minX = 0;
                    minZ = (maxZ = this.maxCoord - x) - step;
                    maxX = step;
                    maxY = (minY = y) + step;
                    break;
                }
            case Orientation.PositiveY:
                {
                    minY = (maxY = this.maxCoord) - step;
                    maxX = (minX = x) + step;
                    maxZ = (minZ = y) + step;
                    break;
                }
            case Orientation.NegativeY:
                {
                    minY = 0;
                    minZ = (maxZ = this.maxCoord - y) - step;
                    maxX = (minX = x) + step;
                    maxY = step;
                    break;
                }
            case Orientation.PositiveZ:
                {
                    minX = (maxX = this.maxCoord - x) - step;
                    minZ = (maxZ = this.maxCoord) - step;
                    maxY = (minY = y) + step;
                    break;
                }
            // Handles NegativeZ, and any Orientation value not matched above, as the slab at Z =
            // 0.
            default:
                {
                    minZ = 0;
                    maxX = (minX = x) + step;
                    maxY = (minY = y) + step;
                    maxZ = step;
                    break;
                }
        }

        // count is a float so that the final divisions stay in floating point.
        float count = 0;
        float sumRed = 0;
        float sumGreen = 0;
        float sumBlue = 0;
        float sumAlpha = 0;
        int firstFace;
        int lastFace;
        // Picks which entries of faceBounds clip the box: only the requested face, or all six, so
        // that a box near an edge also collects samples that lie within the neighbouring faces'
        // bounds.
        if (this.allDirections)
        {
            firstFace = 0;
            lastFace = 6;
        }
        else
        {
            firstFace = (int)face;
            lastFace = firstFace + 1;
        }

        // Each axis is intersected with the face bounds separately, and an empty intersection on
        // any axis skips that face before any sample is read.
        for (int i = firstFace; i < lastFace; ++i)
        {
            var bounds = this.faceBounds[i];
            var fromX = MathUtil.Max(bounds.MinX, minX);
            var toX = MathUtil.Min(bounds.MaxX, maxX);

            if (fromX <= toX)
            {
                var fromY = MathUtil.Max(bounds.MinY, minY);
                var toY = MathUtil.Min(bounds.MaxY, maxY);

                if (fromY <= toY)
                {
                    var fromZ = MathUtil.Max(bounds.MinZ, minZ);
                    var toZ = MathUtil.Min(bounds.MaxZ, maxZ);

                    if (fromZ <= toZ)
                    {
                        // A lattice point inside the bounds of more than one visited face is added
                        // once per face, so points on shared edges count more in allDirections
                        // mode.
                        for (var sz = fromZ; sz <= toZ; ++sz)
                        {
                            for (var sy = fromY; sy <= toY; ++sy)
                            {
                                for (var sx = fromX; sx <= toX; ++sx)
                                {
                                    int idx = CubemapMath.CoordToLinearIndex(sx, sy, sz, this.maxCoord);
                                    sumRed += this.redSamples[idx];
                                    sumGreen += this.greenSamples[idx];
                                    sumBlue += this.blueSamples[idx];
                                    sumAlpha += this.alphaSamples[idx];
                                    ++count;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Plain mean of the sums. RGB keep the weights applied in SetSample, and normalisation by
        // the largest weight happens later in BuildTransferTable.
        return new Color(sumRed / count, sumGreen / count, sumBlue / count, sumAlpha / count);
    }

    /// <summary>
    /// Turns a 3D lattice coordinate into the same linear index that SampleFace reads through
    /// CoordToLinearIndex.
    /// </summary>
    public void SetSampleAt(int x, int y, int z, long color, float weight = 1f) => this.SetSample(CubemapMath.CoordToLinearIndex(x, y, z, this.maxCoord), color, weight);
    /// <summary>
    /// Stores one lattice point. Red, green and blue from the packed color are scaled by weight, so
    /// a weight of 0.5 halves them, while alpha is stored unscaled.
    /// </summary>
    public void SetSample(int index, long color, float weight = 1f)
    {
        this.redSamples[index] = PackedColor.GetRedFloat(color) * weight;
        this.greenSamples[index] = PackedColor.GetGreenFloat(color) * weight;
        this.blueSamples[index] = PackedColor.GetBlueFloat(color) * weight;
        this.alphaSamples[index] = PackedColor.GetAlphaFloat(color);

        // Keeps the running maximum that BuildTransferTable later divides by.
        if (weight > this.maxWeight)
        {
            this.maxWeight = weight;
        }
    }

    /// <summary>
    /// Fills one face's image from the stored samples and passes it to level. In allDirections mode
    /// every level down the NextLevel chain is written through ReadRegion; otherwise only level
    /// itself receives the full-resolution image through CopyRegion.
    /// </summary>
    [HotPath]
    public void BuildTransferTable(Orientation face, SampleLevel level)
    {
        // A single maxCoord-square buffer serves every level. Smaller levels overwrite only its
        // top-left mipRes square, so each level is handed over before the next pass writes into
        // the buffer.
        ColorBuffer objectDataForStorage = ColorBuffer.Create(this.maxCoord, this.maxCoord);
        SampleLevel currentMip = level;
        // Reciprocal of the largest weight, so a sample of that weight maps back to its stored
        // color: with maxWeight 2, an average red of 0.8 becomes 0.4.
        float inverseMipMul = 1.0f / this.maxWeight;

        if (this.allDirections)
        {
            // mipRes starts at maxCoord and halves on each pass (64, 32, ..., 1), and the loop
            // also stops as soon as the level chain runs out.
            for (int mipRes = this.maxCoord; mipRes >= 1 && currentMip != null; currentMip = currentMip.NextLevel, mipRes >>= 1)
            {
                for (int y = 0; y < mipRes; ++y)
                {
                    for (int x = 0; x < mipRes; ++x)
                    {
                        bool flipped;
                        Color result;
                        // The Y faces are sampled from the opposite face's box and marked for a
                        // vertical flip; all other faces use their own box and are mirrored
                        // horizontally.
                        if (face == Orientation.PositiveY)
                        {
                            flipped = true;
                            result = this.SampleFace(x, y, Orientation.NegativeY, mipRes);
                        }
                        else if (face == Orientation.NegativeY)
                        {
                            flipped = true;
                            result = this.SampleFace(x, y, Orientation.PositiveY, mipRes);
                        }
                        else
                        {
                            flipped = false;
                            result = this.SampleFace(x, y, face, mipRes);
                        }

                        // Normalises by the largest weight before converting to the buffer's
                        // packed long format.
                        var normalized = result.Multiply(inverseMipMul);
                        long normalized2 = normalized.ToPacked();

                        // The flipped faces store row y at mipRes - 1 - y, and the others store
                        // column x at mipRes - 1 - x, both inside the level's top-left square.
                        if (flipped)
                        {
                            objectDataForStorage.SetPixel(x, mipRes - 1 - y, normalized2);
                        }
                        else
                        {
                            objectDataForStorage.SetPixel(mipRes - 1 - x, y, normalized2);
                        }
                    }
                }

                // Passes this level's finished square to currentMip before the loop moves on to
                // the next, smaller level.
                currentMip.ReadRegion(objectDataForStorage, 0, 0);
            }
        }
        else
        {
            // Writes packed colors straight into the buffer's backing array, which needs the
            // ColorBuffer to be a SampleBuffer<long>; otherwise the cast throws
            // InvalidCastException.
            long[] samples = ((SampleBuffer<long>)objectDataForStorage).Samples;
            // The sample arrays are addressed here as consecutive blocks of faceArea entries, with
            // block k starting at k * faceArea. offset4 and offset6 equal 4 and 6 times faceArea,
            // and the entries at offset6 and offset6 + 1 sit after the sixth block.
            int faceArea = this.maxCoord * this.maxCoord;
            int offset2 = faceArea * 2;
            int offset3 = faceArea * 3;
            int offset4 = offset2 * 2;
            int offset5 = faceArea * 5;
            int offset6 = offset2 * 3;
            // sy << shift stands for sy * maxCoord, which holds when maxCoord is a power of two;
            // with maxCoord 64, shift is 6.
            int shift = MathUtil.LowestSetBit((long)this.maxCoord);
            int position;
            switch (face)
            {
                // Each pixel averages the four lattice points (x..x+1, y..y+1), so n always ends
                // at 4. Points inside the block map to sy * maxCoord + sx, row maxCoord and column
                // maxCoord read other blocks, and the point (maxCoord, 0) reads offset6 + 1. With
                // maxCoord 4 and pixel (3, 3), the indices are 15, 47, 72 and 76.
                case Orientation.NegativeX:
                    {
                        for (int y = 0; y < this.maxCoord; ++y)
                        {
                            // Starts at the offset of column maxCoord - 1 in row y and steps back
                            // one entry per x, so the row is stored right to left.
                            position = objectDataForStorage.Offset(this.maxCoord - 1, y);

                            for (int x = 0; x < this.maxCoord; ++x)
                            {
                                int yEnd = y + 1;
                                int xEnd = x + 1;

                                float red = 0;
                                float green = 0;
                                float blue = 0;
                                float alpha = 0;
                                float n = 0;

                                for (int sx = x; sx <= xEnd; ++sx)
                                {
                                    for (int sy = y; sy <= yEnd; ++sy)
                                    {
                                        int idx;
                                        if (sx < this.maxCoord)
                                        {
                                            if (sy < this.maxCoord)
                                            {
                                                idx = (sy << shift) + sx;
                                            }
                                            else
                                            {
                                                idx = (sx << shift) + offset2 + this.maxCoord - 1;
                                            }
                                        }
                                        else if (sy > 0)
                                        {
                                            idx = offset4 + ((sy << shift) - this.maxCoord);
                                        }
                                        else
                                        {
                                            idx = offset6 + 1;
                                        }

                                        red += this.redSamples[idx];
                                        green += this.greenSamples[idx];
                                        blue += this.blueSamples[idx];
                                        alpha += this.alphaSamples[idx];
                                        ++n;
                                    }
                                }

                                samples[position--] =
                                    new Color(red / n, green / n, blue / n, alpha / n)
                                    .Multiply(inverseMipMul)
                                    .ToPacked();
                            }
                        }
                        break;
                    }
                // Walks the lattice mirrored in x: pixel x reads columns maxCoord - x - 1 and
                // maxCoord - x. Interior points come from faceArea + sy * maxCoord - sx, row 0
                // from offset4 - sx * maxCoord, column 0 from offset5 + sy * maxCoord, and the
                // point (0, maxCoord) from offset6.
                case Orientation.PositiveX:
                    {
                        for (int y = 0; y < this.maxCoord; ++y)
                        {
                            position = objectDataForStorage.Offset(this.maxCoord - 1, y);

                            for (int x = 0; x < this.maxCoord; ++x)
                            {
                                int xStart = this.maxCoord - x;
                                int yEnd = y + 1;

                                float red = 0;
                                float green = 0;
                                float blue = 0;
                                float alpha = 0;
                                float n = 0;

                                for (int sx = xStart - 1; sx <= xStart; ++sx)
                                {
                                    for (int sy = y; sy <= yEnd; ++sy)
                                    {
                                        int idx;
                                        if (sx > 0)
                                        {
                                            if (sy > 0)
                                            {
                                                idx = faceArea + ((sy << shift) - sx);
                                            }
                                            else
                                            {
                                                idx = offset4 - (sx << shift);
                                            }
                                        }
                                        else if (sy < this.maxCoord)
                                        {
                                            idx = offset5 + (sy << shift);
                                        }
                                        else
                                        {
                                            idx = offset6;
                                        }

                                        red += this.redSamples[idx];
                                        green += this.greenSamples[idx];
                                        blue += this.blueSamples[idx];
                                        alpha += this.alphaSamples[idx];
                                        ++n;
                                    }
                                }

                                samples[position--] =
                                    new Color(red / n, green / n, blue / n, alpha / n)
                                    .Multiply(inverseMipMul)
                                    .ToPacked();
                            }
                        }
                        break;
                    }
                // Reads the lattice mirrored in y (rows maxCoord - y - 1 and maxCoord - y) and
                // writes rows from the bottom of the buffer upward, left to right.
                case Orientation.NegativeY:
                    {
                        for (int y = 0; y < this.maxCoord; ++y)
                        {
                            position = objectDataForStorage.Offset(0, this.maxCoord - 1 - y);

                            for (int x = 0; x < this.maxCoord; ++x)
                            {
                                int yStart = this.maxCoord - y;
                                int xEnd = x + 1;

                                float red = 0;
                                float green = 0;
                                float blue = 0;
                                float alpha = 0;
                                float n = 0;

                                for (int sx = x; sx <= xEnd; ++sx)
                                {
                                    for (int sy = yStart - 1; sy <= yStart; ++sy)
                                    {
                                        int idx;
                                        if (sx < this.maxCoord)
                                        {
                                            // Row 0 uses the block at offset5 and other rows count
                                            // down from offset4. Column maxCoord reads index sy
                                            // directly, and the point (maxCoord, maxCoord) reads
                                            // offset6 + 1.
                                            idx = (sy > 0 ? offset4 - (sy << shift) : offset5) + sx;
                                        }
                                        else if (sy < this.maxCoord)
                                        {
                                            idx = sy;
                                        }
                                        else
                                        {
                                            idx = offset6 + (sx > 0 ? 1 : 0);
                                        }

                                        red += this.redSamples[idx];
                                        green += this.greenSamples[idx];
                                        blue += this.blueSamples[idx];
                                        alpha += this.alphaSamples[idx];
                                        ++n;
                                    }
                                }

                                samples[position++] =
                                    new Color(red / n, green / n, blue / n, alpha / n)
                                    .Multiply(inverseMipMul)
                                    .ToPacked();
                            }
                        }
                        break;
                    }
                // Unmirrored walk written bottom-up. Interior points sit in the block at offset2,
                // shifted one column left; row maxCoord counts down from offset5, column 0 counts
                // down from offset2, and (0, 0) reads offset6.
                case Orientation.PositiveY:
                    {
                        for (int y = 0; y < this.maxCoord; ++y)
                        {
                            position = objectDataForStorage.Offset(0, this.maxCoord - 1 - y);

                            for (int x = 0; x < this.maxCoord; ++x)
                            {
                                int xEnd = x + 1;
                                int yEnd = y + 1;

                                float red = 0;
                                float green = 0;
                                float blue = 0;
                                float alpha = 0;
                                float n = 0;

                                for (int sx = x; sx <= xEnd; ++sx)
                                {
                                    for (int sy = y; sy <= yEnd; ++sy)
                                    {
                                        int idx;
                                        if (sx > 0)
                                        {
                                            if (sy < this.maxCoord)
                                            {
                                                idx = offset2 + ((sy << shift) + sx - 1);
                                            }
                                            else
                                            {
                                                idx = offset5 - sx;
                                            }
                                        }
                                        else if (sy > 0)
                                        {
                                            idx = offset2 - sy;
                                        }
                                        else
                                        {
                                            idx = offset6;
                                        }

                                        red += this.redSamples[idx];
                                        green += this.greenSamples[idx];
                                        blue += this.blueSamples[idx];
                                        alpha += this.alphaSamples[idx];
                                        ++n;
                                    }
                                }

                                samples[position++] =
                                    new Color(red / n, green / n, blue / n, alpha / n)
                                    .Multiply(inverseMipMul)
                                    .ToPacked();
                            }
                        }
                        break;
                    }
                // Mirrors x like PositiveX, but with rows in the outer loop. Rows above 0 read
                // offset4 - sx + sy * maxCoord, or faceArea - maxCoord + sy * maxCoord when sx is
                // 0; row 0 reads offset3 + sx, and its point at sx = maxCoord reads offset6 + 1.
                case Orientation.NegativeZ:
                    {
                        for (int y = 0; y < this.maxCoord; ++y)
                        {
                            position = objectDataForStorage.Offset(this.maxCoord - 1, y);

                            for (int x = 0; x < this.maxCoord; ++x)
                            {
                                int xStart = this.maxCoord - x;
                                int yEnd = y + 1;

                                float red = 0;
                                float green = 0;
                                float blue = 0;
                                float alpha = 0;
                                float n = 0;

                                for (int sy = y; sy <= yEnd; ++sy)
                                {
                                    for (int sx = xStart - 1; sx <= xStart; ++sx)
                                    {
                                        int idx;
                                        if (sy > 0)
                                        {
                                            idx = (sx > 0 ? offset4 - sx : faceArea - this.maxCoord) + (sy << shift);
                                        }
                                        else if (sx < this.maxCoord)
                                        {
                                            idx = offset3 + sx;
                                        }
                                        else
                                        {
                                            idx = offset6 + (sx > 0 ? 1 : 0);
                                        }

                                        red += this.redSamples[idx];
                                        green += this.greenSamples[idx];
                                        blue += this.blueSamples[idx];
                                        alpha += this.alphaSamples[idx];
                                        ++n;
                                    }
                                }

                                samples[position--] =
                                    new Color(red / n, green / n, blue / n, alpha / n)
                                    .Multiply(inverseMipMul)
                                    .ToPacked();
                            }
                        }
                        break;
                    }
                // Unmirrored walk with rows in the outer loop. Rows below maxCoord read offset5 +
                // sy * maxCoord + sx, except column maxCoord, which reads sy * maxCoord. Row
                // maxCoord reads offset2 + sx - 1, and its point at sx 0 reads offset6.
                case Orientation.PositiveZ:
                    {
                        for (int y = 0; y < this.maxCoord; ++y)
                        {
                            position = objectDataForStorage.Offset(this.maxCoord - 1, y);

                            for (int x = 0; x < this.maxCoord; ++x)
                            {
                                int xEnd = x + 1;
                                int yEnd = y + 1;

                                float red = 0;
                                float green = 0;
                                float blue = 0;
                                float alpha = 0;
                                float n = 0;

                                for (int sy = y; sy <= yEnd; ++sy)
                                {
                                    for (int sx = x; sx <= xEnd; ++sx)
                                    {
                                        int idx;
                                        if (sy < this.maxCoord)
                                        {
                                            idx = (sy << shift) + (sx < this.maxCoord ? offset5 + sx : 0);
                                        }
                                        else if (sx > 0)
                                        {
                                            idx = offset2 + sx - 1;
                                        }
                                        else
                                        {
                                            idx = offset6;
                                        }

                                        red += this.redSamples[idx];
                                        green += this.greenSamples[idx];
                                        blue += this.blueSamples[idx];
                                        alpha += this.alphaSamples[idx];
                                        ++n;
                                    }
                                }

                                samples[position--] =
                                    new Color(red / n, green / n, blue / n, alpha / n)
                                    .Multiply(inverseMipMul)
                                    .ToPacked();
                            }
                        }
                        break;
                    }
            }

            // In this mode only the single full-resolution image reaches level, through CopyRegion
            // with a default PlanTier; no smaller levels are produced.
            currentMip.CopyRegion(objectDataForStorage, default(PlanTier));
        }

        // Marks the buffer as changed once, after either path has finished writing it.
        objectDataForStorage.MarkDirty();
    }
}
