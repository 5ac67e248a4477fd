/*
 * Describes one attribute of interleaved binary data: a source slot, a start offset, a per-element
 * stride, an element count, a shape and a component type. Each ReadInto overload gets the slot's
 * stream from the ImageCache and seeks to Offset. It then reads Count elements, skipping Padding
 * bytes between them, writes into the caller's array starting at index and returns the next free
 * index. Equality, ordering and the hash all cover the same six fields. The hash is mixed once in
 * the constructor and cached.
 */
using System;

[TestHook]
[Flag]
internal struct VertexElement2 : IEquatable<VertexElement2>, IComparable<VertexElement2>
{
    public readonly int Slot;
    public readonly int ComponentType;
    public readonly int Count;
    /// <summary>
    /// Positive values are vector widths. ToString maps -4, -9 and -16 to matrix tokens, and
    /// Padding and the float reader use its absolute value as the component count.
    /// </summary>
    public readonly int Shape;
    /// <summary>
    /// Byte position in the slot's stream where the first element starts.
    /// </summary>
    public readonly int Offset;
    /// <summary>
    /// Distance in bytes from one element's start to the next; Padding is derived from it.
    /// </summary>
    public readonly int Stride;
    /// <summary>
    /// The static constructor never assigns this, so it stays the zero struct: Count is 0, IsEmpty
    /// is true and ToString prints "()".
    /// </summary>
    internal static readonly VertexElement2 Default;
    /// <summary>
    /// Computed in the constructor; the fields are readonly, so it can never go stale.
    /// </summary>
    private readonly int hashCode;

    public bool IsEmpty
    {
        get
        {
            return Count == 0;
        }
    }

    /// <summary>
    /// Orders by Slot, then Offset, Count, Stride, ComponentType and Shape, returning the first
    /// nonzero comparison. Sorted elements therefore group by source and then by position within
    /// it.
    /// </summary>
    public int CompareTo(VertexElement2 other)
    {
        int cmp;
        if ((cmp = ArrayUtil.IntCompare(Slot, other.Slot)) != 0)
        {
            return cmp;
        }
        if ((cmp = ArrayUtil.IntCompare(Offset, other.Offset)) != 0)
        {
            return cmp;
        }
        if ((cmp = ArrayUtil.IntCompare(Count, other.Count)) != 0)
        {
            return cmp;
        }
        if ((cmp = ArrayUtil.IntCompare(Stride, other.Stride)) != 0)
        {
            return cmp;
        }
        if ((cmp = ArrayUtil.IntCompare(ComponentType, other.ComponentType)) != 0)
        {
            return cmp;
        }
        if ((cmp = ArrayUtil.IntCompare(Shape, other.Shape)) != 0)
        {
            return cmp;
        }
        return 0;
    }

    public bool Equals(VertexElement2 other)
    {
        return Slot == other.Slot && ComponentType == other.ComponentType && Count == other.Count && Shape == other.Shape && Offset == other.Offset && Stride == other.Stride;
    }

    public override int GetHashCode()
    {
        return hashCode;
    }

    public int ReadInto(ImageCache images, [ArrayParam] long[] values, int index)
    {
        // Only shape 4 reads a fourth channel; every other shape reads exactly three channels and
        // gets a fully opaque alpha.
        bool hasAlpha = Shape == 4;
        // Example: Stride 16, ComponentType 1, Shape 4 gives 16 - 1*4 = 12 bytes skipped before
        // each element after the first. Nothing is skipped after the last element.
        int padding = Padding;
        BinaryStream stream = images.GetImage(Slot);
        stream.Position = Offset;
        if (ComponentType == 1)
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                int r = stream.ReadUInt8();
                int g = stream.ReadUInt8();
                int bb = stream.ReadUInt8();
                int a1 = hasAlpha ? stream.ReadUInt8() : 255;
                // Multiplying by 257 stretches 8-bit channels to the 16-bit range: 255*257 = 65535
                // and 128*257 = 32896.
                values[index] = PackedColor.FromChannels(r * 257, g * 257, bb * 257, a1 * 257);
                index++;
            }
        }
        else if (ComponentType == 2)
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                int r = stream.ReadUInt16();
                int g = stream.ReadUInt16();
                int bb = stream.ReadUInt16();
                int a1 = hasAlpha ? stream.ReadUInt16() : 65535;
                values[index] = PackedColor.FromChannels(r, g, bb, a1);
                index++;
            }
        }
        else
        {
            // Any component type other than 1 or 2 is read as 32-bit floats and packed through
            // FromFloats.
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                float r = stream.ReadSingle();
                float g = stream.ReadSingle();
                float bb = stream.ReadSingle();
                float a1 = hasAlpha ? stream.ReadSingle() : 1f;
                values[index] = PackedColor.FromFloats(r, g, bb, a1);
                index++;
            }
        }
        return index;
    }

    /// <summary>
    /// Reads Count scalar values, skipping padding between them like the other overloads; the
    /// returned index is one past the last written slot.
    /// </summary>
    public int ReadInto(ImageCache images, [ArrayParam] int[] values, int index)
    {
        int padding = Padding;
        BinaryStream stream = images.GetImage(Slot);
        stream.Position = Offset;
        // Each element yields one value whatever its Shape, so index advances by exactly Count.
        if (ComponentType == 1)
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                values[index] = stream.ReadUInt8();
                index++;
            }
        }
        else if (ComponentType == 2)
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                values[index] = stream.ReadUInt16();
                index++;
            }
        }
        else
        {
            // Component types other than 1 and 2 are read as signed 32-bit integers.
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                values[index] = stream.ReadInt32();
                index++;
            }
        }
        return index;
    }

    /// <summary>
    /// Always reads three floats per element, ignoring ComponentType and Shape, so index advances
    /// by 3*Count.
    /// </summary>
    public int ReadInto(ImageCache images, [ArrayParam] double[] values, int index)
    {
        int padding = Padding;
        BinaryStream stream = images.GetImage(Slot);
        stream.Position = Offset;
        for (int i = 0; i < Count; i++)
        {
            if (i > 0)
            {
                stream.Skip(padding);
            }
            values[index] = stream.ReadSingle();
            index++;
            values[index] = stream.ReadSingle();
            index++;
            values[index] = stream.ReadSingle();
            index++;
        }
        return index;
    }

    public int ReadInto(ImageCache images, [ArrayParam] float[] values, int index)
    {
        // Absolute value, so the matrix shape -9 produces nine values per element.
        int components = MathUtil.Abs(Shape);
        int padding = Padding;
        BinaryStream stream = images.GetImage(Slot);
        stream.Position = Offset;
        if (ComponentType == 1)
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                for (int j = 0; j < components; j++)
                {
                    // Normalizes to 0..1: 255 becomes 1.0 and 128 becomes about 0.502.
                    values[index] = stream.ReadUInt8() / 255f;
                    index++;
                }
            }
        }
        else if (ComponentType == 2)
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                for (int j = 0; j < components; j++)
                {
                    // Normalizes 16-bit values so that 65535 maps to 1.0.
                    values[index] = stream.ReadUInt16() / 65535f;
                    index++;
                }
            }
        }
        else
        {
            for (int i = 0; i < Count; i++)
            {
                if (i > 0)
                {
                    stream.Skip(padding);
                }
                for (int j = 0; j < components; j++)
                {
                    values[index] = stream.ReadSingle();
                    index++;
                }
            }
        }
        return index;
    }

    public override string ToString()
    {
        // Empty elements print "()" without any tokens.
        if (Count == 0)
        {
            return "()";
        }
        string tok1, tok2;
        switch (Shape)
        {
            case -4:
                tok1 = "m2";
                break;
            case -9:
                tok1 = "m3";
                break;
            case -16:
                tok1 = "m4";
                break;
            case 2:
                tok1 = "v2";
                break;
            case 3:
                tok1 = "v3";
                break;
            case 4:
                tok1 = "v4";
                break;
            default:
                tok1 = "s";
                break;
        }
        // Negative codes print as signed and positive codes as unsigned, with the magnitude as the
        // width. Any unlisted code prints as "f".
        switch (ComponentType)
        {
            case -1:
                tok2 = "i1";
                break;
            case -2:
                tok2 = "i2";
                break;
            case 1:
                tok2 = "u1";
                break;
            case 2:
                tok2 = "u2";
                break;
            case 4:
                tok2 = "u4";
                break;
            default:
                tok2 = "f";
                break;
        }
        // Slot, Offset, Stride and the two tokens are appended in that order into the template's
        // placeholders.
        return TextBuilder.CreateReader("(#:#/#:#.#)").AppendPart((long)Slot, default(NumberStyle))
        .AppendItem((long)Offset, default(NumberStyle))
        .AppendValue((long)Stride, default(NumberStyle))
        .Append(tok1, (TextEscaper)null)
        .njh(tok2, (TextEscaper)null);
    }

    /// <summary>
    /// Absolute values let signed types and matrix shapes count their full size. Example:
    /// ComponentType 2, Shape -9, Stride 20 gives 20 - 2*9 = 2 bytes of padding.
    /// </summary>
    private int Padding
    {
        get
        {
            return Stride - MathUtil.Abs(ComponentType) * MathUtil.Abs(Shape);
        }
    }

    /// <summary>
    /// Parameters arrive as slot, offset, stride, count, shape, componentType, which is a different
    /// order from the fields. Callers must pass them in this order.
    /// </summary>
    internal VertexElement2(int slot, int offset, int stride, int count, int shape, int componentType)
    {
        Slot = slot;
        ComponentType = componentType;
        Count = count;
        Shape = shape;
        Offset = offset;
        Stride = stride;
        // Seeded with a fixed constant and mixing the six fields in a fixed order, so equal
        // elements always produce equal cached hashes.
        int hash = 1326180957;
        hash = HashCodeCombiner.MixInt(Slot, hash);
        hash = HashCodeCombiner.MixInt(ComponentType, hash);
        hash = HashCodeCombiner.MixInt(Count, hash);
        hash = HashCodeCombiner.MixInt(Shape, hash);
        hash = HashCodeCombiner.MixInt(Offset, hash);
        hash = HashCodeCombiner.MixInt(Stride, hash);
        hashCode = hash;
    }

    static VertexElement2()
    {
    }
}
