using System;

/// <summary>
/// Per-vertex data of one attribute: Count elements of Components values each, stored in one array.
/// </summary>
internal abstract class VertexAttributeBase<T> : IPatch
{
    public readonly T[] Data;
    public readonly int Components;
    public readonly Format Format;

    protected VertexAttributeBase(int count, int components, Format format)
    {
        Data = new T[count * components];
        Components = components;
        Format = format;
    }

    public T[] Values => Data;

    /// <summary>The number of elements.</summary>
    public int Count
    {
        get { return Data.Length / Components; }
    }

    protected abstract void CopyElement(int source, int target);

    protected abstract void CopyRange(int source, IPatch target, int targetIndex, int count);

    protected abstract double ToDouble(T value);

    protected abstract float ToFloat(T value);

    protected abstract int ToInt(T value);

    protected abstract long ToLong(T value);

    /// <summary>Copies element source to element target.</summary>
    public void Copy(int source, int target)
    {
        CopyElement(source, target);
    }

    /// <summary>Copies count elements of source, starting at sourceIndex, to this attribute at target.</summary>
    public void Copy(int target, IPatch source, int sourceIndex, int count)
    {
        ((VertexAttributeBase<T>)source).CopyRange(sourceIndex, this, target, count);
    }

    public double GetDouble(int index, Channel channel)
    {
        return ToDouble(Data[index * Components + (int)channel]);
    }

    public float GetSingle(int index, Channel channel)
    {
        return ToFloat(Data[index * Components + (int)channel]);
    }

    public int GetInt32(int index, Channel channel)
    {
        return ToInt(Data[index * Components + (int)channel]);
    }

    public long GetInt64(int index, Channel channel)
    {
        return ToLong(Data[index * Components + (int)channel]);
    }
}
