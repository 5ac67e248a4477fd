using System;

/// <summary>
/// A single heightmap sample.
/// </summary>
[Tag]
[Inline]
internal struct Sample : IEquatable<Sample>
{
    /// <summary>
    /// The coverage.
    /// </summary>
    public readonly int Coverage;

    /// <summary>
    /// The displacement.
    /// </summary>
    public readonly int Displacement;

    /// <summary>
    /// The elevation.
    /// </summary>
    public readonly int Elevation;

    /// <summary>
    /// The material.
    /// </summary>
    public readonly long Material;

    /// <summary>
    /// The texture.
    /// </summary>
    public readonly long Texture;

    /// <summary>
    /// Gets the serializer of samples.
    /// </summary>
    public static IBinder<Sample> Serializer => SampleDescriptor.Instance.GetInstance();

    /// <summary>
    /// Gets a value indicating whether this sample has full coverage.
    /// </summary>
    public bool IsFullCoverage => Coverage == 1073741823;

    /// <summary>
    /// Gets the channels that hold a non-default value.
    /// </summary>
    public BufferOptions Mask
    {
        get
        {
            // The binary writer uses this mask to skip default channels.
            BufferOptions result = BufferOptions.None;
            if (Coverage != 1073741823)
            {
                result |= BufferOptions.Coverage;
            }

            if (Displacement != 0)
            {
                result |= BufferOptions.Displacement;
            }

            if (Elevation != 0)
            {
                result |= BufferOptions.Elevation;
            }

            if (Material != 0L)
            {
                result |= BufferOptions.Material;
            }

            if (Texture != 0L)
            {
                result |= BufferOptions.Texture;
            }

            return result;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Sample" /> struct.
    /// </summary>
    /// <param name="elevation">The elevation.</param>
    /// <param name="texture">The texture.</param>
    /// <param name="material">The material.</param>
    /// <param name="coverage">The coverage.</param>
    /// <param name="displacement">The displacement.</param>
    public Sample(int elevation, long texture = 0L, long material = 0L, int coverage = 1073741823, int displacement = 0)
    {
        Coverage = coverage;
        Elevation = elevation;
        Texture = texture;
        Material = material;
        Displacement = displacement;
    }

    /// <summary>
    /// Resets the channels in the specified mask to their defaults.
    /// </summary>
    /// <param name="mask">The mask.</param>
    /// <returns>The resulting sample.</returns>
    [HotPath]
    public Sample Select(BufferOptions mask)
    {
        // Masked channels go back to their defaults: coverage to full, the others to zero.
        // Unmasked channels keep their values.
        return new Sample(((mask & BufferOptions.Elevation) == 0) ? Elevation : 0, ((mask & BufferOptions.Texture) == 0) ? Texture : 0L, ((mask & BufferOptions.Material) == 0) ? Material : 0L, ((mask & BufferOptions.Coverage) == 0) ? Coverage : 1073741823, ((mask & BufferOptions.Displacement) == 0) ? Displacement : 0);
    }

    /// <summary>
    /// Determines whether the specified sample is equal to this instance.
    /// </summary>
    /// <param name="other">The other sample.</param>
    /// <returns><c>true</c> if both samples are equal; otherwise, <c>false</c>.</returns>
    public bool Equals(Sample other)
    {
        if (Coverage != other.Coverage)
        {
            return false;
        }

        if (Displacement != other.Displacement)
        {
            return false;
        }

        if (Elevation != other.Elevation)
        {
            return false;
        }

        if (Texture != other.Texture)
        {
            return false;
        }

        if (Material != other.Material)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Determines whether the specified sample is equal to this instance on the given channels.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <param name="mask">The mask.</param>
    /// <returns><c>true</c> if the channels are equal; otherwise, <c>false</c>.</returns>
    [HotPath]
    public bool MatchesOn(Sample other, BufferOptions mask)
    {
        if ((mask & BufferOptions.Coverage) != 0 && Coverage != other.Coverage)
        {
            return false;
        }

        if ((mask & BufferOptions.Displacement) != 0 && Displacement != other.Displacement)
        {
            return false;
        }

        if ((mask & BufferOptions.Elevation) != 0 && Elevation != other.Elevation)
        {
            return false;
        }

        if ((mask & BufferOptions.Texture) != 0 && Texture != other.Texture)
        {
            return false;
        }

        if ((mask & BufferOptions.Material) != 0 && Material != other.Material)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Blends this sample onto the specified one.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <param name="mask">The mask.</param>
    /// <returns>The blended sample.</returns>
    [HotPath]
    public Sample Blend(Sample other, BufferOptions mask = BufferOptions.All)
    {
        // Example: other.Coverage = 536870911 (half) gives scale = 536870912, so an Elevation of
        // 1000 adds about 500 to other.Elevation.
        int scale = 1073741823 - other.Coverage;
        // Coverage is combined on its own rule; the other channels use scale. Unmasked channels keep
        // this sample's values.
        return new Sample(((mask & BufferOptions.Elevation) != 0) ? ScaleAddClamped(Elevation, other.Elevation, scale) : Elevation, ((mask & BufferOptions.Texture) != 0) ? BlendPacked(Texture, other.Texture, scale) : Texture, ((mask & BufferOptions.Material) != 0) ? BlendBytes(Material, other.Material, scale) : Material, ((mask & BufferOptions.Coverage) != 0) ? CombineCoverage(Coverage, other.Coverage) : Coverage, ((mask & BufferOptions.Displacement) != 0) ? ScaleAddClamped(Displacement, other.Displacement, scale) : Displacement);
    }

    /// <summary>
    /// Interpolates between this sample and the specified one.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <param name="weight">The weight, in 1/65536.</param>
    /// <returns>The interpolated sample.</returns>
    [HotPath]
    public Sample Lerp(Sample other, int weight)
    {
        // Both weights sum to 65536, so weight 0 returns this sample and weight 65536 returns
        // other for the integer channels.
        int thisWeight = 65536 - weight;
        int otherWeight = weight;
        // Products are taken in long; an int product of a 2^30 value and a 2^16 weight would
        // overflow.
        int coverage = (int)((long)Coverage * (long)thisWeight + (long)other.Coverage * (long)otherWeight + 32678 >> 16);
        int displacement = (int)((long)Displacement * (long)thisWeight + (long)other.Displacement * (long)otherWeight + 32678 >> 16);
        int elevation = (int)((long)Elevation * (long)thisWeight + (long)other.Elevation * (long)otherWeight + 32678 >> 16);
        // This rescales the weight to 0..65535 for the packed texture, e.g. 65536 becomes 65535.
        otherWeight = (int)(otherWeight * 65535L >> 16);
        long texture = PackedColor.Lerp(Texture, other.Texture, otherWeight);
        // Dividing by 257 maps 0..65535 onto 0..255 for the material weights. For example, 65535 /
        // 257 = 255.
        otherWeight /= 257;
        long material = MaterialMath.BlendTopFour(Material, other.Material, 255 - otherWeight, otherWeight);
        return new Sample(elevation, texture, material, coverage, displacement);
    }

    /// <summary>
    /// Scales the specified scale.
    /// </summary>
    /// <param name="scale">The scale.</param>
    /// <returns>The scaled sample.</returns>
    [HotPath]
    public Sample Scale(int scale)
    {
        // The scale is fixed point with 1073741823 as 1.0. Half scale (536870911) roughly halves
        // elevation, coverage and displacement; texture is scaled by the same ratio as a double.
        return new Sample((int)((long)Elevation * (long)scale / 1073741823L), PackedColor.Scale(Texture, scale / 1073741823.0), MaterialMath.BlendTopFour(Material, 0L, ChannelScale.ScaleTo5Bit(scale), 0), (int)((long)Coverage * (long)scale / 1073741823L), (int)((long)Displacement * (long)scale / 1073741823L));
    }

    /// <summary>
    /// Replaces the displacement.
    /// </summary>
    /// <param name="displacement">The displacement.</param>
    /// <returns>The resulting sample.</returns>
    [HotPath]
    public Sample WithDisplacement(int displacement)
    {
        return new Sample(Elevation, Texture, Material, Coverage, displacement);
    }

    /// <summary>
    /// Replaces the texture channel.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The resulting sample.</returns>
    [HotPath]
    public Sample WithTexture(long value)
    {
        return new Sample(Elevation, value, Material, Coverage, Displacement);
    }

    /// <summary>
    /// Replaces the material channel.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The resulting sample.</returns>
    [HotPath]
    public Sample WithMaterial(long value)
    {
        return new Sample(Elevation, Texture, value, Coverage, Displacement);
    }

    /// <summary>
    /// Bounds a value by the given coverage.
    /// </summary>
    /// <param name="coverage">The coverage.</param>
    /// <param name="value">The value.</param>
    /// <returns>The bounded value.</returns>
    [HotPath]
    internal static int ScaleBound(int coverage, int value)
    {
        // Zero or negative coverage forces the value to 0.
        if (coverage <= 0)
        {
            return 0;
        }

        // When coverage is above full, the value is divided down by coverage / full. For example,
        // coverage 2147483646 (2x full) halves the value.
        if (coverage > 1073741823)
        {
            value = (int)(value * 1073741823L / coverage);
        }

        // The result always stays within plus or minus 1073741823.
        return MathUtil.Clamp(value, -1073741823, 1073741823);
    }

    /// <summary>
    /// Blends the four 16-bit channels of a packed value.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="destination">The destination.</param>
    /// <param name="scale">The scale.</param>
    /// <returns>The blended value.</returns>
    [HotPath]
    internal static long BlendPacked(long source, long destination, int scale)
    {
        // A zero scale or an all-zero source leaves the destination unchanged.
        if (scale != 0 && source != 0L)
        {
            return (long)ScaleAdd((int)(source & 0xFFFFL), (int)(destination & 0xFFFFL), scale) | (long)ScaleAdd((int)((source >> 16) & 0xFFFFL), (int)((destination >> 16) & 0xFFFFL), scale) << 16 | (long)ScaleAdd((int)((source >> 32) & 0xFFFFL), (int)((destination >> 32) & 0xFFFFL), scale) << 32 | (long)ScaleAdd((int)((source >> 48) & 0xFFFFL), (int)((destination >> 48) & 0xFFFFL), scale) << 48;
        }

        return destination;
    }

    /// <summary>
    /// Blends packed values of two arrays.
    /// </summary>
    /// <param name="target">The target values.</param>
    /// <param name="targetIndex">The target index.</param>
    /// <param name="coverages">The coverages.</param>
    /// <param name="source">The source values.</param>
    /// <param name="sourceIndex">The source index.</param>
    /// <param name="count">The count.</param>
    /// <param name="interlace">if set to <c>true</c> the result is written to <paramref name="target" />.</param>
    internal static void MixLongs([ArrayParam] long[] target, int targetIndex, [ArrayParam] int[] coverages, [ArrayParam] long[] source, int sourceIndex, int count, bool interlace)
    {
        if (interlace)
        {
            for (int i = 0; i < count; i++)
            {
                target[targetIndex] = BlendPacked(target[targetIndex], source[sourceIndex], 1073741823 - coverages[sourceIndex]);
                targetIndex++;
                sourceIndex++;
            }
        }
        else
        {
            for (int j = 0; j < count; j++)
            {
                source[sourceIndex] = BlendPacked(target[targetIndex], source[sourceIndex], 1073741823 - coverages[sourceIndex]);
                targetIndex++;
                sourceIndex++;
            }
        }
    }

    /// <summary>
    /// Combines two coverages.
    /// </summary>
    /// <param name="first">The first coverage.</param>
    /// <param name="second">The second coverage.</param>
    /// <returns>The combined coverage.</returns>
    [HotPath]
    private static int CombineCoverage(int first, int second)
    {
        // A zero coverage on either side returns the other side unchanged.
        if (first == 0)
        {
            return second;
        }

        if (second == 0)
        {
            return first;
        }

        // This is the "over" rule: second + first * (1 - second). Two half coverages give about 0.75 full
        // (805306367). The result is clamped to 0..full.
        return (int)MathUtil.Clamp(second + (long)first * (long)(1073741823 - second) / 1073741823L, 0L, 1073741823L);
    }

    /// <summary>
    /// Combines the coverages of two arrays.
    /// </summary>
    /// <param name="source">The source coverages.</param>
    /// <param name="sourceIndex">The source index.</param>
    /// <param name="target">The target coverages.</param>
    /// <param name="targetIndex">The target index.</param>
    /// <param name="count">The count.</param>
    /// <param name="interlace">if set to <c>true</c> the result is written to <paramref name="source" />.</param>
    internal static void MixInts([ArrayParam] int[] source, int sourceIndex, [ArrayParam] int[] target, int targetIndex, int count, bool interlace)
    {
        if (interlace)
        {
            // When interlace is set and source is null, nothing is written.
            if (source != null)
            {
                while (count-- > 0)
                {
                    source[sourceIndex] = CombineCoverage(source[sourceIndex], target[targetIndex]);
                    sourceIndex++;
                    targetIndex++;
                }

                return;
            }
        }
        else
        {
            // A missing source coverage array counts as full coverage for the whole target range.
            if (source == null)
            {
                while (count-- > 0)
                {
                    target[targetIndex++] = 1073741823;
                }

                return;
            }

            while (count-- > 0)
            {
                target[targetIndex] = CombineCoverage(source[sourceIndex], target[targetIndex]);
                sourceIndex++;
                targetIndex++;
            }
        }
    }

    /// <summary>
    /// Blends the bytes of a material value.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="destination">The destination.</param>
    /// <param name="scale">The scale.</param>
    /// <returns>The blended value.</returns>
    [HotPath]
    internal static long BlendBytes(long source, long destination, int scale)
    {
        if (scale != 0 && source != 0L)
        {
            // The 2^30 fixed point scale is turned into an 8-bit weight by multiplying by 255 and
            // shifting right by 30. Full scale (2^30 - 1) gives 254; half gives about 127.
            return MaterialMath.BlendTopFour(source, destination, (int)(255L * scale >> 30), 255);
        }

        return destination;
    }

    /// <summary>
    /// Blends the material values of two arrays.
    /// </summary>
    /// <param name="target">The target values.</param>
    /// <param name="targetIndex">The target index.</param>
    /// <param name="coverages">The coverages.</param>
    /// <param name="source">The source values.</param>
    /// <param name="sourceIndex">The source index.</param>
    /// <param name="count">The count.</param>
    /// <param name="interlace">if set to <c>true</c> the result is written to <paramref name="target" />.</param>
    internal static void BlendLongs([ArrayParam] long[] target, int targetIndex, [ArrayParam] int[] coverages, [ArrayParam] long[] source, int sourceIndex, int count, bool interlace)
    {
        if (interlace)
        {
            for (int i = 0; i < count; i++)
            {
                target[targetIndex] = BlendBytes(target[targetIndex], source[sourceIndex], 1073741823 - coverages[sourceIndex]);
                targetIndex++;
                sourceIndex++;
            }
        }
        else
        {
            for (int j = 0; j < count; j++)
            {
                source[sourceIndex] = BlendBytes(target[targetIndex], source[sourceIndex], 1073741823 - coverages[sourceIndex]);
                targetIndex++;
                sourceIndex++;
            }
        }
    }

    /// <summary>
    /// Adds a scaled 16-bit channel value.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="destination">The destination.</param>
    /// <param name="scale">The scale.</param>
    /// <returns>The resulting value.</returns>
    [HotPath]
    internal static int ScaleAdd(int source, int destination, int scale)
    {
        // Zero scale or a zero source returns destination. Otherwise the scaled source is added to destination and
        // capped at 65535, the 16-bit lane maximum.
        if (scale != 0 && source != 0)
        {
            return MathUtil.Min((int)((long)source * (long)scale / 1073741823L + destination), 65535);
        }

        return destination;
    }

    /// <summary>
    /// Adds a scaled value and clamps the result.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="destination">The destination.</param>
    /// <param name="scale">The scale.</param>
    /// <returns>The resulting value.</returns>
    [HotPath]
    internal static int ScaleAddClamped(int source, int destination, int scale)
    {
        if (scale != 0 && source != 0)
        {
            // The sum is computed in long and clamped to plus or minus 1073741823, so two
            // near-full values cannot overflow int.
            return (int)MathUtil.Clamp((long)source * (long)scale / 1073741823L + destination, -1073741823L, 1073741823L);
        }

        return destination;
    }

    /// <summary>
    /// Blends the integer values of two arrays.
    /// </summary>
    /// <param name="target">The target values.</param>
    /// <param name="targetIndex">The target index.</param>
    /// <param name="coverages">The coverages.</param>
    /// <param name="source">The source values.</param>
    /// <param name="sourceIndex">The source index.</param>
    /// <param name="count">The count.</param>
    /// <param name="interlace">if set to <c>true</c> the result is written to <paramref name="target" />.</param>
    internal static void BlendInts([ArrayParam] int[] target, int targetIndex, [ArrayParam] int[] coverages, [ArrayParam] int[] source, int sourceIndex, int count, bool interlace)
    {
        if (interlace)
        {
            for (int i = 0; i < count; i++)
            {
                target[targetIndex] = ScaleAddClamped(target[targetIndex], source[sourceIndex], 1073741823 - coverages[sourceIndex]);
                targetIndex++;
                sourceIndex++;
            }

            return;
        }

        for (int j = 0; j < count; j++)
        {
            // As in the other array blends, interlace false writes into source. The weight is 1
            // minus the coverage at the source index.
            source[sourceIndex] = ScaleAddClamped(target[targetIndex], source[sourceIndex], 1073741823 - coverages[sourceIndex]);
            targetIndex++;
            sourceIndex++;
        }
    }

    /// <summary>
    /// The binary serializer of samples.
    /// </summary>
    public static readonly IDeserializer<Sample> SerializerInstance = new SampleSerializer();

    /// <summary>
    /// A sample with full coverage.
    /// </summary>
    public static readonly Sample Full = new Sample(0, 0L, 0L, 1073741823, 0);

    /// <summary>
    /// A sample with no coverage.
    /// </summary>
    public static readonly Sample Empty = default(Sample);
}
