/// <summary>
/// Heightmap samples stored as one array per channel.
/// </summary>
internal sealed partial class ChannelIndex : IAllocator, IBufferView, IOptionSetter, IOptioned
{
    /// <summary>
    /// The coverages.
    /// </summary>
    public int[] Coverages;

    /// <summary>
    /// The displacements.
    /// </summary>
    public int[] Displacements;

    /// <summary>
    /// The elevations.
    /// </summary>
    public int[] Elevations;

    /// <summary>
    /// The buffer pool.
    /// </summary>
    public ChannelBufferCache Pool;

    /// <summary>
    /// The materials.
    /// </summary>
    public long[] Materials;

    /// <summary>
    /// The textures.
    /// </summary>
    public long[] Textures;

    private readonly int _count;

    /// <summary>
    /// Tracks which channel arrays are allocated. A channel whose bit is clear has a null array.
    /// </summary>
    private BufferOptions _flags;

    /// <summary>
    /// Gets the sample count.
    /// </summary>
    public int Count => _count;

    /// <summary>
    /// Gets the allocated channels.
    /// </summary>
    public BufferOptions Flags => _flags;

    /// <summary>
    /// Gets the memory used by the channel arrays, in bytes.
    /// </summary>
    public long ByteSize => ArrayUtil.SizeOf(Coverages) + ArrayUtil.SizeOf(Elevations) + ArrayUtil.SizeOf(Textures) + ArrayUtil.SizeOf(Materials);

    /// <summary>
    /// Initializes a new instance of the <see cref="ChannelIndex" /> class.
    /// </summary>
    /// <param name="count">The count.</param>
    /// <param name="options">The channels to allocate.</param>
    public ChannelIndex(int count, BufferOptions options = BufferOptions.All)
    {
        _count = count;
        _flags = BufferOptions.None;
        SetOptions(options);
    }

    /// <summary>
    /// Allocates the specified channels.
    /// </summary>
    /// <param name="options">The channels.</param>
    public void SetOptions(BufferOptions options)
    {
        // Only channels not yet present are allocated. Arrays that already exist are kept with
        // their contents, and no channel is ever removed here.
        options &= ~_flags;
        _flags |= options;
        if ((options & BufferOptions.Coverage) != 0)
        {
            Coverages = new int[_count];
        }

        if ((options & BufferOptions.Displacement) != 0)
        {
            Displacements = new int[_count];
        }

        if ((options & BufferOptions.Elevation) != 0)
        {
            Elevations = new int[_count];
        }

        if ((options & BufferOptions.Material) != 0)
        {
            Materials = new long[_count];
        }

        if ((options & BufferOptions.Texture) != 0)
        {
            Textures = new long[_count];
        }
    }

    /// <summary>
    /// Resets a range of samples.
    /// </summary>
    /// <param name="clear">if set to <c>true</c> coverage is cleared, otherwise set to full.</param>
    /// <param name="start">The first sample.</param>
    /// <param name="count">The count, or -1 for all remaining samples.</param>
    /// <param name="options">The channels.</param>
    public void Fill(bool clear = true, int start = 0, int count = -1, BufferOptions options = BufferOptions.All)
    {
        // A negative count means everything from start to the end.
        if (count < 0)
        {
            count = Count - start;
        }

        if (count == 0)
        {
            return;
        }

        // Channels that were never allocated are ignored, so requesting All is allowed on a
        // partial index.
        options &= _flags;
        if (options == BufferOptions.None)
        {
            return;
        }

        if ((options & BufferOptions.Coverage) != 0)
        {
            // clear = true writes 0 (no coverage); false writes full coverage. Coverage is the
            // only channel whose reset value depends on this flag.
            if (clear)
            {
                ArrayUtil.Clear(Coverages, start, count);
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    Coverages[start + i] = 1073741823;
                }
            }
        }

        if (Displacements != null && (options & BufferOptions.Displacement) != 0)
        {
            ArrayUtil.Clear(Displacements, start, count);
        }

        if (Elevations != null && (options & BufferOptions.Elevation) != 0)
        {
            ArrayUtil.Clear(Elevations, start, count);
        }

        if (Textures != null && (options & BufferOptions.Texture) != 0)
        {
            ArrayUtil.Clear(Textures, start, count);
        }

        if (Materials != null && (options & BufferOptions.Material) != 0)
        {
            ArrayUtil.Clear(Materials, start, count);
        }
    }

    /// <summary>
    /// Returns a copy that shares the channel arrays.
    /// </summary>
    /// <returns>The copy.</returns>
    public ChannelIndex Clone()
    {
        // The clone shares the same arrays, so writes through either index are visible in both.
        // The clone's count and flags start equal to this index's.
        return new ChannelIndex(Coverages, Displacements, Elevations, Materials, Textures, _count, _flags);
    }

    /// <summary>
    /// Copies samples from the specified source.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="count">The count.</param>
    /// <param name="options">The channels.</param>
    /// <param name="start">The first target sample.</param>
    /// <param name="sourceStart">The first source sample.</param>
    public void CopyFrom(ChannelIndex source, int count, BufferOptions options = BufferOptions.All, int start = 0, int sourceStart = 0)
    {
        // Only channels present in both indexes are copied; others are left untouched.
        options &= Flags & source.Flags;
        if ((options & BufferOptions.Coverage) != 0)
        {
            ArrayUtil.Copy(source.Coverages, sourceStart, Coverages, start, count);
        }

        if ((options & BufferOptions.Elevation) != 0)
        {
            ArrayUtil.Copy(source.Elevations, sourceStart, Elevations, start, count);
        }

        if ((options & BufferOptions.Displacement) != 0)
        {
            ArrayUtil.Copy(source.Displacements, sourceStart, Displacements, start, count);
        }

        if ((options & BufferOptions.Texture) != 0)
        {
            ArrayUtil.Copy(source.Textures, sourceStart, Textures, start, count);
        }

        if ((options & BufferOptions.Material) != 0)
        {
            ArrayUtil.Copy(source.Materials, sourceStart, Materials, start, count);
        }
    }

    /// <summary>
    /// Gets the sample at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>The sample, or an empty one if the index is out of range.</returns>
    public Sample Fetch(int index)
    {
        // Indices at or past the count yield Sample.Empty, which has zero coverage.
        if (index >= _count)
        {
            return Sample.Empty;
        }

        // A missing array reads as that channel's default, with coverage defaulting to full.
        return new Sample((Elevations == null) ? 0 : Elevations[index], (Textures == null) ? 0L : Textures[index], (Materials == null) ? 0L : Materials[index], (Coverages == null) ? 1073741823 : Coverages[index], (Displacements == null) ? 0 : Displacements[index]);
    }

    /// <summary>
    /// Sets the sample at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="value">The value.</param>
    /// <param name="options">The channels.</param>
    public void Assign(int index, Sample value, BufferOptions options = BufferOptions.All)
    {
        // Writes to indices at or past the count are ignored.
        if (index >= _count)
        {
            return;
        }

        // Channels not allocated here are dropped from the write, so a partial index accepts full
        // samples.
        options &= _flags;
        if (options == BufferOptions.None)
        {
            return;
        }

        if ((options & BufferOptions.Coverage) != 0)
        {
            Coverages[index] = value.Coverage;
        }

        if ((options & BufferOptions.Displacement) != 0)
        {
            Displacements[index] = value.Displacement;
        }

        if ((options & BufferOptions.Elevation) != 0)
        {
            Elevations[index] = value.Elevation;
        }

        if ((options & BufferOptions.Texture) != 0)
        {
            Textures[index] = value.Texture;
        }

        if ((options & BufferOptions.Material) != 0)
        {
            Materials[index] = value.Material;
        }
    }

    private ChannelIndex(int[] coverages, int[] displacements, int[] elevations, long[] materials, long[] textures, int count, BufferOptions flags)
    {
        Coverages = coverages;
        Displacements = displacements;
        Elevations = elevations;
        Materials = materials;
        Textures = textures;
        _count = count;
        _flags = flags;
    }

    private static long Interpolate4([ArrayParam] long[] values, [ArrayParam] int[] indices, int offset, int weight)
    {
        return InterpolationFilters.CubicInterpolate(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weight);
    }

    private static long Interpolate16([ArrayParam] long[] values, [ArrayParam] int[] indices, int offset, int weightX, int weightY)
    {
        return InterpolationFilters.CubicInterpolate(InterpolationFilters.CubicInterpolate(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weightX), InterpolationFilters.CubicInterpolate(values[indices[offset + 4]], values[indices[offset + 5]], values[indices[offset + 6]], values[indices[offset + 7]], weightX), InterpolationFilters.CubicInterpolate(values[indices[offset + 8]], values[indices[offset + 9]], values[indices[offset + 10]], values[indices[offset + 11]], weightX), InterpolationFilters.CubicInterpolate(values[indices[offset + 12]], values[indices[offset + 13]], values[indices[offset + 14]], values[indices[offset + 15]], weightX), weightY);
    }

    private static long Mix16([ArrayParam] long[] values, [ArrayParam] int[] indices, int offset, int weightX, int weightY)
    {
        long first = MaterialMath.MixFour(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weightX);
        offset += 4;
        long second = MaterialMath.MixFour(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weightX);
        offset += 4;
        long third = MaterialMath.MixFour(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weightX);
        offset += 4;
        long fourth = MaterialMath.MixFour(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weightX);
        return MaterialMath.MixFour(first, second, third, fourth, weightY);
    }

    private static long Mix4([ArrayParam] long[] values, [ArrayParam] int[] indices, int offset, int weight)
    {
        return MaterialMath.MixFour(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weight);
    }

    private static int Interpolate4([ArrayParam] int[] values, [ArrayParam] int[] indices, int offset, int weight)
    {
        return InterpolationFilters.CubicInterpolate(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weight);
    }

    private static int Interpolate16([ArrayParam] int[] values, [ArrayParam] int[] indices, int offset, int weightX, int weightY)
    {
        return InterpolationFilters.CubicInterpolate(InterpolationFilters.CubicInterpolate(values[indices[offset]], values[indices[offset + 1]], values[indices[offset + 2]], values[indices[offset + 3]], weightX), InterpolationFilters.CubicInterpolate(values[indices[offset + 4]], values[indices[offset + 5]], values[indices[offset + 6]], values[indices[offset + 7]], weightX), InterpolationFilters.CubicInterpolate(values[indices[offset + 8]], values[indices[offset + 9]], values[indices[offset + 10]], values[indices[offset + 11]], weightX), InterpolationFilters.CubicInterpolate(values[indices[offset + 12]], values[indices[offset + 13]], values[indices[offset + 14]], values[indices[offset + 15]], weightX), weightY);
    }

    /// <summary>
    /// Determines whether the first samples all have full coverage.
    /// </summary>
    /// <param name="count">The count.</param>
    /// <returns><c>true</c> if fully covered; otherwise, <c>false</c>.</returns>
    internal bool IsFullyCovered(int count)
    {
        if (Coverages == null)
        {
            return true;
        }

        for (int i = 0; i < count; i++)
        {
            if (Coverages[i] < 1073741823)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Determines whether the first samples all have no coverage.
    /// </summary>
    /// <param name="count">The count.</param>
    /// <returns><c>true</c> if empty; otherwise, <c>false</c>.</returns>
    internal bool IsEmpty(int count)
    {
        if (Coverages == null)
        {
            return false;
        }

        for (int i = 0; i < count; i++)
        {
            if (Coverages[i] > 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Interpolates four source samples into the specified index.
    /// </summary>
    /// <param name="index">The target index.</param>
    /// <param name="source">The source.</param>
    /// <param name="indices">The source indices.</param>
    /// <param name="offset">The offset into <paramref name="indices" />.</param>
    /// <param name="options">The channels.</param>
    /// <param name="weight">The weight.</param>
    internal void BlendInto(int index, ChannelIndex source, [ArrayParam] int[] indices, int offset, BufferOptions options, int weight)
    {
        // The interpolated coverage bounds the displacement and elevation interpolated below.
        // Without a coverage channel, full coverage is assumed.
        int coverage;
        if ((options & BufferOptions.Coverage) != 0)
        {
            coverage = Interpolate4(source.Coverages, indices, offset, weight);
            // Cubic interpolation can overshoot, so the stored coverage is clamped to 0..full. The
            // unclamped value is kept for ScaleBound.
            Coverages[index] = MathUtil.Clamp(coverage, 0, 1073741823);
        }
        else
        {
            coverage = 1073741823;
        }

        if ((options & BufferOptions.Displacement) != 0)
        {
            // ScaleBound zeroes the value where interpolated coverage is not positive, and
            // rescales it where coverage overshoots full.
            Displacements[index] = Sample.ScaleBound(coverage, Interpolate4(source.Displacements, indices, offset, weight));
        }

        if ((options & BufferOptions.Elevation) != 0)
        {
            Elevations[index] = Sample.ScaleBound(coverage, Interpolate4(source.Elevations, indices, offset, weight));
        }

        if ((options & BufferOptions.Texture) != 0)
        {
            Textures[index] = Interpolate4(source.Textures, indices, offset, weight);
        }

        if ((options & BufferOptions.Material) != 0)
        {
            // Materials are mixed with MaterialMath.MixFour rather than cubic interpolation.
            Materials[index] = Mix4(source.Materials, indices, offset, weight);
        }
    }

    /// <summary>
    /// Interpolates sixteen source samples into the specified index.
    /// </summary>
    /// <param name="index">The target index.</param>
    /// <param name="source">The source.</param>
    /// <param name="indices">The source indices.</param>
    /// <param name="offset">The offset into <paramref name="indices" />.</param>
    /// <param name="options">The channels.</param>
    /// <param name="weightX">The horizontal weight.</param>
    /// <param name="weightY">The vertical weight.</param>
    internal void BlendIntoScaled(int index, ChannelIndex source, [ArrayParam] int[] indices, int offset, BufferOptions options, int weightX, int weightY)
    {
        // This is the same order as BlendInto, over a 4x4 block. Indices offset..offset+15 are
        // read row by row, with weightX inside each row and weightY across the rows.
        int coverage;
        if ((options & BufferOptions.Coverage) != 0)
        {
            coverage = Interpolate16(source.Coverages, indices, offset, weightX, weightY);
            Coverages[index] = MathUtil.Clamp(coverage, 0, 1073741823);
        }
        else
        {
            coverage = 1073741823;
        }

        if ((options & BufferOptions.Displacement) != 0)
        {
            Displacements[index] = Sample.ScaleBound(coverage, Interpolate16(source.Displacements, indices, offset, weightX, weightY));
        }

        if ((options & BufferOptions.Elevation) != 0)
        {
            Elevations[index] = Sample.ScaleBound(coverage, Interpolate16(source.Elevations, indices, offset, weightX, weightY));
        }

        if ((options & BufferOptions.Texture) != 0)
        {
            Textures[index] = Interpolate16(source.Textures, indices, offset, weightX, weightY);
        }

        if ((options & BufferOptions.Material) != 0)
        {
            Materials[index] = Mix16(source.Materials, indices, offset, weightX, weightY);
        }
    }

    /// <summary>
    /// Merges the specified samples with these.
    /// </summary>
    /// <param name="other">The other samples.</param>
    /// <param name="count">The count.</param>
    /// <param name="options">The channels.</param>
    /// <param name="interlace">if set to <c>true</c> the result is written to <paramref name="other" />.</param>
    internal void Merge(ChannelIndex other, int count, BufferOptions options = BufferOptions.All, bool interlace = false)
    {
        // Without coverage here there is no blend weight, so the merge does nothing.
        if (Coverages == null)
        {
            return;
        }

        // Only channels allocated on both sides are merged.
        options &= _flags & other._flags;
        if (options == BufferOptions.None)
        {
            return;
        }

        if ((options & BufferOptions.Displacement) != 0)
        {
            Sample.BlendInts(other.Displacements, 0, Coverages, Displacements, 0, count, interlace);
        }

        if ((options & BufferOptions.Elevation) != 0)
        {
            Sample.BlendInts(other.Elevations, 0, Coverages, Elevations, 0, count, interlace);
        }

        if ((options & BufferOptions.Texture) != 0)
        {
            Sample.MixLongs(other.Textures, 0, Coverages, Textures, 0, count, interlace);
        }

        if ((options & BufferOptions.Material) != 0)
        {
            Sample.BlendLongs(other.Materials, 0, Coverages, Materials, 0, count, interlace);
        }

        // Coverages are combined last because every blend above reads the current Coverages as its
        // weight. Combining them first would change those weights.
        if ((options & BufferOptions.Coverage) != 0)
        {
            Sample.MixInts(other.Coverages, 0, Coverages, 0, count, interlace);
        }
    }

    /// <summary>
    /// Scales the samples by the specified factors.
    /// </summary>
    /// <param name="factors">The factors.</param>
    /// <param name="count">The count.</param>
    /// <param name="options">The channels.</param>
    internal void Scale([ArrayParam] int[] factors, int count, BufferOptions options)
    {
        // A factor of 1073741823 leaves values unchanged, and 0 zeroes them. Channels that are not
        // allocated are skipped.
        options &= Flags;
        if ((options & BufferOptions.Coverage) != 0)
        {
            for (int i = 0; i < count; i++)
            {
                Coverages[i] = (int)((long)Coverages[i] * (long)factors[i] / 1073741823L);
            }
        }

        if ((options & BufferOptions.Displacement) != 0)
        {
            for (int j = 0; j < count; j++)
            {
                Displacements[j] = (int)((long)Displacements[j] * (long)factors[j] / 1073741823L);
            }
        }

        if ((options & BufferOptions.Elevation) != 0)
        {
            for (int k = 0; k < count; k++)
            {
                Elevations[k] = (int)((long)Elevations[k] * (long)factors[k] / 1073741823L);
            }
        }

        if ((options & BufferOptions.Texture) != 0)
        {
            for (int l = 0; l < count; l++)
            {
                Textures[l] = PackedColor.Scale(Textures[l], factors[l] / 1073741823.0);
            }
        }

        if ((options & BufferOptions.Material) != 0)
        {
            for (int m = 0; m < count; m++)
            {
                Materials[m] = MaterialMath.BlendTopFour(Materials[m], 0L, ChannelScale.ScaleTo5Bit(factors[m]), 0);
            }
        }
    }
}

/// <summary>
/// Keeps a reusable channel buffer.
/// </summary>
internal class ChannelBufferCache
{
    private ChannelIndex _buffer;

    /// <summary>
    /// Gets a buffer that holds at least the specified number of samples.
    /// </summary>
    /// <param name="count">The count.</param>
    /// <param name="options">The channels.</param>
    /// <returns>The buffer.</returns>
    public ChannelIndex GetBuffer(int count, BufferOptions options)
    {
        // A new buffer is made only when none exists or the current one is too small. Otherwise
        // the same buffer is reused, with any missing channels added.
        if (_buffer == null || _buffer.Count < count)
        {
            // Capacity is taken from count rounded up to a power of two, bounded against 8192 by
            // MathUtil.Bound.
            count = MathUtil.Bound(8192, count, MathUtil.NextPowerOfTwo(count));
            _buffer = new ChannelIndex(count, options);
        }
        else
        {
            _buffer.SetOptions(options);
        }

        return _buffer;
    }
}

/// <summary>
/// Channel buffer cache that holds a copy of one channel index.
/// </summary>
internal sealed class SingleChannelBuffer : ChannelBufferCache
{
    /// <summary>
    /// The buffer.
    /// </summary>
    public readonly ChannelIndex Buffer;

    /// <summary>
    /// Initializes a new instance of the <see cref="SingleChannelBuffer" /> class.
    /// </summary>
    /// <param name="source">The source.</param>
    public SingleChannelBuffer(ChannelIndex source)
    {
        // The clone shares arrays with source, so this buffer sees source's data.
        Buffer = source.Clone();
    }
}

/// <summary>
/// Channel buffer cache that holds a current and a previous copy of a channel index.
/// </summary>
internal sealed class DoubleChannelBuffer : ChannelBufferCache
{
    /// <summary>
    /// The current buffer.
    /// </summary>
    public readonly ChannelIndex Current;

    /// <summary>
    /// The previous buffer.
    /// </summary>
    public readonly ChannelIndex Previous;

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleChannelBuffer" /> class.
    /// </summary>
    /// <param name="source">The source.</param>
    public DoubleChannelBuffer(ChannelIndex source)
    {
        // Both clones share the same arrays with source, and so with each other.
        Current = source.Clone();
        Previous = source.Clone();
    }
}
