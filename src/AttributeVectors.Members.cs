using System;

internal sealed partial class DoubleVec3
{
    /// <summary>The raw components, three per vertex (Data).</summary>
    public double[] Values => Data;

    public Vector3 Get(int index) => GetVector(index);

    public void Set(int index, Vector3 value) => SetVector(index, value);

    public void Set(int index, double x, double y, double z) => SetVector(index, x, y, z);

    /// <summary>Stores a single-precision vector (MeshBuilder passes its positions so).</summary>
    public void SetVec3(int index, Vector32 value) => SetVector(index, value.X, value.Y, value.Z);
}

internal sealed partial class DoubleVec2
{
    public void Set(int index, double x, double y) => SetPair(index, x, y);
}

internal sealed partial class FloatVec3
{
    public void Set(int index, float x, float y, float z) => SetVec3(index, x, y, z);

    /// <summary>Stores a double-precision vector, rounded to floats (MeshBuilder's normals).</summary>
    public void SetVector(int index, Vector3 value) => SetVec3(index, (float)value.X, (float)value.Y, (float)value.Z);
}

internal sealed partial class IntVec3
{
    public Edge Get(int index) => GetVec3(index);
}
