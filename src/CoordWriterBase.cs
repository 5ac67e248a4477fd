using System;

/// <summary>
/// Base of the integer vertex component writers: Emit puts components into the attached buffer,
/// EmitTo writes them to the attached stream. Float components are quantized to the component type.
/// </summary>
internal abstract class CoordWriterBase : IVertexElementWriter, IDrawable
{
    protected ByteBuffer buffer;
    protected BinaryStream stream;
    protected readonly ColorIndex componentType;
    protected readonly int componentCount;
    protected readonly bool normalized;
    protected readonly bool swapped;

    protected CoordWriterBase(ColorIndex componentType, int componentCount, bool normalized, bool swapped)
    {
        this.componentType = componentType;
        this.componentCount = componentCount;
        this.normalized = normalized;
        this.swapped = swapped;
    }

    public void SetPoint(ByteBuffer buffer)
    {
        this.buffer = buffer;
    }

    public void SetLine(BinaryStream stream)
    {
        this.stream = stream;
    }

    public void Draw()
    {
        buffer = null;
        stream = null;
    }

    /// <summary>Writes float components to the attached stream, or else to the attached buffer.</summary>
    public void SetColor(float red, float green = 0f, float blue = 0f, float alpha = 0f)
    {
        if (stream != null)
        {
            EmitTo(red, green, blue, alpha);
        }
        else
        {
            Emit(red, green, blue, alpha);
        }
    }

    /// <summary>Writes int components to the attached stream, or else to the attached buffer.</summary>
    public void SetPosition(int x, int y = 0, int z = 0, int w = 0)
    {
        if (stream != null)
        {
            EmitTo(x, y, z, w);
        }
        else
        {
            Emit(x, y, z, w);
        }
    }

    public abstract void Emit(int x, int y = 0, int z = 0, int w = 0);

    public abstract void Emit(float x, float y = 0f, float z = 0f, float w = 0f);

    public abstract void EmitTo(int x, int y = 0, int z = 0, int w = 0);

    public abstract void EmitTo(float x, float y = 0f, float z = 0f, float w = 0f);

    /// <summary>
    /// Converts a float component: normalized values are clamped to [-1,1] (signed) or [0,1] (unsigned)
    /// and scaled to the largest value of the component type; others are rounded.
    /// </summary>
    protected int Quantize(float value)
    {
        if (!normalized)
        {
            return (int)(long)Math.Round(value);
        }
        bool signed;
        long max;
        switch (componentType)
        {
            case ColorIndex.SByte: signed = true; max = sbyte.MaxValue; break;
            case ColorIndex.Byte: signed = false; max = byte.MaxValue; break;
            case ColorIndex.Short: signed = true; max = short.MaxValue; break;
            case ColorIndex.UShort: signed = false; max = ushort.MaxValue; break;
            case ColorIndex.Int10: signed = true; max = 511; break;
            case ColorIndex.UInt10: signed = false; max = 1023; break;
            case ColorIndex.Int: signed = true; max = int.MaxValue; break;
            default: signed = false; max = uint.MaxValue; break;
        }
        double clamped = Math.Max(signed ? -1d : 0d, Math.Min(1d, value));
        return (int)(long)Math.Round(clamped * max);
    }

    /// <summary>Converts the w component; an element with fewer than four components gets w = 1.</summary>
    protected int QuantizeW(float value)
    {
        return Quantize(componentCount < 4 ? 1f : value);
    }
}
