/// <summary>
/// Vertex attribute with float components.
/// </summary>
internal abstract class FloatAttribute : VertexAttributeBase<float>
{
    /// <summary>
    /// Data holds count × components floats, stored element after element.
    /// </summary>
    protected FloatAttribute(int count, int components) : base(count, components, Format.Float32)
    {
    }

    protected override void CopyRange(int source, IPatch target, int targetIndex, int count)
    {
        int components = Components;
        // The cast requires target to be a FloatAttribute. Offsets are element index × components,
        // so with 4 components, element 3 starts at 12.
        ArrayUtil.Copy(Data, source * components, ((FloatAttribute)target).Data, targetIndex * components, count * components);
    }

    protected override double ToDouble(float value)
    {
        return value;
    }

    protected override float ToFloat(float value)
    {
        return value;
    }

    protected override int ToInt(float value)
    {
        // Truncates toward zero, so 3.9f gives 3 and -3.9f gives -3.
        return (int)value;
    }

    protected override long ToLong(float value)
    {
        // Also truncates toward zero, into the wider long range.
        return (long)value;
    }
}

internal sealed class FloatScalar : FloatAttribute
{
    public FloatScalar(int count) : base(count, 1)
    {
    }

    protected override void CopyElement(int source, int target)
    {
        Data[target] = Data[source];
    }
}

internal sealed class FloatVec2 : FloatAttribute
{
    public FloatVec2(int count) : base(count, 2)
    {
    }

    [HotPath]
    public Vector2f GetVec2(int index)
    {
        // Doubling the index gives the element's first slot, and OR with 1 gives the second,
        // because the shifted value is even.
        index <<= 1;
        return new Vector2f(Data[index], Data[index | 1]);
    }

    public void SetVec2(int index, Vector2f value)
    {
        index <<= 1;
        Data[index] = value.X;
        Data[index | 1] = value.Y;
    }

    protected override void CopyElement(int source, int target)
    {
        source <<= 1;
        target <<= 1;
        Data[target] = Data[source];
        Data[target | 1] = Data[source | 1];
    }
}

internal sealed partial class FloatVec3 : FloatAttribute
{
    public FloatVec3(int count) : base(count, 3)
    {
    }

    [HotPath]
    public Vector32 GetVec3(int index)
    {
        // Three slots per element, so the index is multiplied by 3 rather than shifted.
        index *= 3;
        return new Vector32(Data[index], Data[index + 1], Data[index + 2]);
    }

    public void SetVec3(int index, Vector32 value)
    {
        index *= 3;
        Data[index] = value.X;
        Data[index + 1] = value.Y;
        Data[index + 2] = value.Z;
    }

    /// <summary>
    /// Writes the same three slots as the Vector32 overload, taking the components directly.
    /// </summary>
    public void SetVec3(int index, float x, float y, float z)
    {
        index *= 3;
        Data[index] = x;
        Data[index + 1] = y;
        Data[index + 2] = z;
    }

    protected override void CopyElement(int source, int target)
    {
        // Both indices become slot offsets before the three components are copied.
        source *= 3;
        target *= 3;
        Data[target] = Data[source];
        Data[target + 1] = Data[source + 1];
        Data[target + 2] = Data[source + 2];
    }
}

internal sealed class FloatVec4 : FloatAttribute
{
    public FloatVec4(int count) : base(count, 4)
    {
    }

    [HotPath]
    public FloatVector4 GetVec4(int index)
    {
        // Shifting by two multiplies by 4, leaving the low two bits zero, so OR with 1, 2 or 3
        // selects the Y, Z and W slots.
        index <<= 2;
        return new FloatVector4(Data[index], Data[index | 1], Data[index | 2], Data[index | 3]);
    }

    public void SetVec4(int index, FloatVector4 value)
    {
        index <<= 2;
        Data[index] = value.X;
        Data[index | 1] = value.Y;
        Data[index | 2] = value.Z;
        Data[index | 3] = value.W;
    }

    protected override void CopyElement(int source, int target)
    {
        // Same four-slot addressing as GetVec4, applied to both source and target.
        source <<= 2;
        target <<= 2;
        Data[target] = Data[source];
        Data[target | 1] = Data[source | 1];
        Data[target | 2] = Data[source | 2];
        Data[target | 3] = Data[source | 3];
    }
}
