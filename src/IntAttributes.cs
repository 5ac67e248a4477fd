/// <summary>
/// Vertex attribute with int components.
/// </summary>
internal abstract class IntAttribute : VertexAttributeBase<int>
{
    /// <summary>
    /// Data holds count × components ints, stored element after element.
    /// </summary>
    protected IntAttribute(int count, int components) : base(count, components, Format.Int32)
    {
    }

    protected override void CopyRange(int source, IPatch target, int targetIndex, int count)
    {
        int components = Components;
        // Like the other attribute types, this casts target to its own class, so copies work only
        // between int attributes.
        ArrayUtil.Copy(Data, source * components, ((IntAttribute)target).Data, targetIndex * components, count * components);
    }

    protected override double ToDouble(int value)
    {
        return value;
    }

    /// <summary>
    /// Converting int to float rounds above 2^24, so 16777217 becomes 16777216.
    /// </summary>
    protected override float ToFloat(int value)
    {
        return value;
    }

    protected override int ToInt(int value)
    {
        return value;
    }

    protected override long ToLong(int value)
    {
        return value;
    }
}

internal sealed class IntScalar : IntAttribute
{
    public IntScalar(int count) : base(count, 1)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        Data[target] = Data[source];
    }
}

internal sealed class IntVec2 : IntAttribute
{
    public IntVec2(int count) : base(count, 2)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        // A left shift by one gives element × 2; OR with 1 reaches the second component because
        // that offset is even.
        source <<= 1;
        target <<= 1;
        Data[target] = Data[source];
        Data[target | 1] = Data[source | 1];
    }
}

internal sealed partial class IntVec3 : IntAttribute
{
    public IntVec3(int count) : base(count, 3)
    {
    }

    /// <summary>
    /// Reads three consecutive ints as the A, B and C of an Edge; SetVec3 writes them back in the
    /// same order.
    /// </summary>
    [HotPath]
    public Edge GetVec3(int index)
    {
        index *= 3;
        return new Edge(Data[index], Data[index + 1], Data[index + 2]);
    }

    public void SetVec3(int index, Edge value)
    {
        index *= 3;
        Data[index] = value.A;
        Data[index + 1] = value.B;
        Data[index + 2] = value.C;
    }

    protected override void CopyElement(int source, int target)
    {
        // Element index times 3 gives the first of its three slots.
        source *= 3;
        target *= 3;
        Data[target] = Data[source];
        Data[target + 1] = Data[source + 1];
        Data[target + 2] = Data[source + 2];
    }
}

internal sealed class IntVec4 : IntAttribute
{
    public IntVec4(int count) : base(count, 4)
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
