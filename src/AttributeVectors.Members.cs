using System;

internal sealed partial class DoubleVec3
{
    /// <summary>The raw components, three per vertex (Data).</summary>
    public double[] Values => Data;

    public Vector3 Get(int index) => GetVector(index);

    public void Set(int index, Vector3 value) => SetVector(index, value);

    public void Set(int index, double x, double y, double z) => SetVector(index, x, y, z);
}

internal sealed partial class DoubleVec2
{
    public void Set(int index, double x, double y) => SetPair(index, x, y);
}

internal sealed partial class FloatVec3
{
    public void Set(int index, float x, float y, float z) => SetVec3(index, x, y, z);
}

internal sealed partial class IntVec3
{
    public Edge Get(int index) => GetVec3(index);
}
