/// <summary>
/// Vertex attribute with double components.
/// </summary>
internal abstract class DoubleAttribute : VertexAttributeBase<double>
{
    /// <summary>
    /// Data holds count × components doubles, with each element's components stored next to each
    /// other.
    /// </summary>
    protected DoubleAttribute(int count, int components) : base(count, components, Format.Float64)
    {
    }

    protected override void CopyRange(int source, IPatch target, int targetIndex, int count)
    {
        int components = Components;
        // Element indices are turned into array offsets by multiplying by the component count;
        // with 3 components, element 2 starts at offset 6. The cast requires target to be a
        // DoubleAttribute, and any other type throws InvalidCastException.
        ArrayUtil.Copy(Data, source * components, ((DoubleAttribute)target).Data, targetIndex * components, count * components);
    }

    protected override double ToDouble(double value)
    {
        return value;
    }

    protected override float ToFloat(double value)
    {
        // Narrowing to float rounds away precision.
        return (float)value;
    }

    protected override int ToInt(double value)
    {
        // The cast truncates toward zero, so -2.7 becomes -2.
        return (int)value;
    }

    protected override long ToLong(double value)
    {
        return (long)value;
    }
}

internal sealed class DoubleScalar : DoubleAttribute
{
    public DoubleScalar(int count) : base(count, 1)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        Data[target] = Data[source];
    }
}

internal sealed partial class DoubleVec2 : DoubleAttribute
{
    public DoubleVec2(int count) : base(count, 2)
    {
    }

    public void SetPair(int index, double x, double y)
    {
        // Shifting left by one doubles the index; because the result is even, OR with 1 gives the
        // next slot.
        index <<= 1;
        Data[index] = x;
        Data[index | 1] = y;
    }

    protected override void CopyElement(int source, int target)
    {
        source <<= 1;
        target <<= 1;
        Data[target] = Data[source];
        Data[target | 1] = Data[source | 1];
    }
}

internal sealed partial class DoubleVec3 : DoubleAttribute
{
    public DoubleVec3(int count) : base(count, 3)
    {
    }

    [HotPath]
    public Vector3 GetVector(int index)
    {
        // Multiplies rather than shifts, because 3 is not a power of two.
        index *= 3;
        return new Vector3(Data[index], Data[index + 1], Data[index + 2]);
    }

    public void SetVector(int index, Vector3 value)
    {
        index *= 3;
        Data[index] = value.X;
        Data[index + 1] = value.Y;
        Data[index + 2] = value.Z;
    }

    public void SetVector(int index, double x, double y, double z)
    {
        index *= 3;
        Data[index] = x;
        Data[index + 1] = y;
        Data[index + 2] = z;
    }

    protected override void CopyElement(int source, int target)
    {
        source *= 3;
        target *= 3;
        Data[target] = Data[source];
        Data[target + 1] = Data[source + 1];
        Data[target + 2] = Data[source + 2];
    }
}

internal sealed class DoubleVec4 : DoubleAttribute
{
    public DoubleVec4(int count) : base(count, 4)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        // Shifting by two multiplies by 4; the low two bits are then zero, so OR with 1, 2 or 3
        // adds that offset.
        source <<= 2;
        target <<= 2;
        Data[target] = Data[source];
        Data[target | 1] = Data[source | 1];
        Data[target | 2] = Data[source | 2];
        Data[target | 3] = Data[source | 3];
    }
}
