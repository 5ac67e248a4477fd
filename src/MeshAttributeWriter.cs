using System;

/// <summary>
/// Writes one mesh attribute as one vertex element: float and double attributes component by component
/// (as floats, or as the float remainders of the doubles), packed colours as four normalized bytes.
/// </summary>
internal sealed class MeshAttributeWriter : IUpdatable
{
    private readonly VertexAttribute attribute;
    private readonly VertexLayout layout;
    private readonly bool remainder;
    private readonly int components;
    private float[] floats;
    private double[] doubles;
    private long[] colors;
    private IVertexElementWriter writer;

    /// <summary>
    /// A writer of attribute as an element of usage and type; with remainder, a double attribute is
    /// written as what its float values miss.
    /// </summary>
    internal MeshAttributeWriter(VertexAttribute attribute, Direction2 usage, ColorIndex type, bool remainder = false)
    {
        this.attribute = attribute;
        this.remainder = remainder;
        components = attribute.Format == Format.Int64 ? 4 : attribute.Components;
        layout = new VertexLayout(usage, type, components, Permission.None);
    }

    public VertexElement State => layout.GetElement(0);

    /// <summary>Takes the attribute's values from the mesh (null when the mesh lacks it).</summary>
    public void Visit(Mesh mesh)
    {
        switch (attribute.Format)
        {
            case Format.Double:
            case Format.Float64:
                doubles = mesh.GetDoubles(attribute);
                break;
            case Format.Int64:
                colors = mesh.GetLongs(attribute);
                break;
            default:
                floats = mesh.GetFloats(attribute);
                break;
        }
    }

    public void Begin(ByteBuffer buffer)
    {
        writer = layout.GetWriter(0);
        writer.SetPoint(buffer);
    }

    public void End()
    {
        writer.Draw();
        writer = null;
    }

    /// <summary>Writes the element of vertex index at the buffer's position.</summary>
    public void Write(int index)
    {
        if (colors != null)
        {
            long color = colors[index];
            writer.Emit(PackedColor.GetRedFloat(color), PackedColor.GetGreenFloat(color), PackedColor.GetBlueFloat(color), PackedColor.GetAlphaFloat(color));
            return;
        }
        int i = index * components;
        float x = Get(i), y = 0f, z = 0f, w = 0f;
        if (components > 1) y = Get(i + 1);
        if (components > 2) z = Get(i + 2);
        if (components > 3) w = Get(i + 3);
        writer.Emit(x, y, z, w);
    }

    private float Get(int i)
    {
        if (doubles == null)
        {
            return floats[i];
        }
        double value = doubles[i];
        return remainder ? (float)(value - (float)value) : (float)value;
    }
}
