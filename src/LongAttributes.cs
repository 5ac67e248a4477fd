/// <summary>
/// Vertex attribute with long components.
/// </summary>
internal abstract class LongAttribute : VertexAttributeBase<long>
{
    /// <summary>
    /// Data holds count × components longs, stored element after element.
    /// </summary>
    protected LongAttribute(int count, int components) : base(count, components, Format.Int64)
    {
    }

    protected override void CopyRange(int source, IPatch target, int targetIndex, int count)
    {
        int components = Components;
        // The target must be a LongAttribute, because the cast throws for any other type.
        ArrayUtil.Copy(Data, source * components, ((LongAttribute)target).Data, targetIndex * components, count * components);
    }

    /// <summary>
    /// Converting long to double rounds values above 2^53.
    /// </summary>
    protected override double ToDouble(long value)
    {
        return value;
    }

    /// <summary>
    /// Converting long to float keeps only about 24 bits of precision.
    /// </summary>
    protected override float ToFloat(long value)
    {
        return value;
    }

    /// <summary>
    /// Unless the build turns on checked arithmetic, only the low 32 bits are kept, so 4294967297
    /// becomes 1.
    /// </summary>
    protected override int ToInt(long value)
    {
        return (int)value;
    }

    protected override long ToLong(long value)
    {
        return value;
    }
}

internal sealed class LongScalar : LongAttribute
{
    public LongScalar(int count) : base(count, 1)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        Data[target] = Data[source];
    }
}

internal sealed class LongVec2 : LongAttribute
{
    public LongVec2(int count) : base(count, 2)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        // A shift by one doubles the index, and OR with 1 adds one to the even result.
        source <<= 1;
        target <<= 1;
        Data[target] = Data[source];
        Data[target | 1] = Data[source | 1];
    }
}

internal sealed class LongVec3 : LongAttribute
{
    public LongVec3(int count) : base(count, 3)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        // Element index times 3 gives the start of its three slots.
        source *= 3;
        target *= 3;
        Data[target] = Data[source];
        Data[target + 1] = Data[source + 1];
        Data[target + 2] = Data[source + 2];
    }
}

internal sealed class LongVec4 : LongAttribute
{
    public LongVec4(int count) : base(count, 4)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        source <<= 2;
        target <<= 2;
        Data[target] = Data[source];
        Data[target | 1] = Data[source | 1];
        Data[target | 2] = Data[source | 2];
        Data[target | 3] = Data[source | 3];
    }
}
