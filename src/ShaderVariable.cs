internal sealed partial class ShaderVariable
{
    /// <summary>
    /// An ArrayLength of 0 marks a non-array variable and selects the format without brackets in
    /// ToString.
    /// </summary>
    public readonly int ArrayLength;
    public readonly string Name;
    public readonly int Offset;
    public readonly bool RowMajor;
    public readonly int Size;
    public readonly string TypeName;

    /// <summary>
    /// Matching is by exact type name. Int accepts int, uint and bool in scalar or one-component
    /// form, Float accepts float and float1, each remaining kind needs one exact name, and any
    /// other LayerKind returns false.
    /// </summary>
    public bool MatchesType(LayerKind type)
    {
        switch (type)
        {
            case LayerKind.Int:
                return "int" == TypeName || "int1" == TypeName || "uint" == TypeName || "uint1" == TypeName || "bool" == TypeName || "bool1" == TypeName;
            case LayerKind.Float:
                return "float" == TypeName || "float1" == TypeName;
            case LayerKind.Float2x2:
                return "float2x2" == TypeName;
            case LayerKind.Float2:
                return "float2" == TypeName;
            case LayerKind.Float3:
                return "float3" == TypeName;
            case LayerKind.Float4:
                return "float4" == TypeName;
            case LayerKind.Float3x3:
                return "float3x3" == TypeName;
            case LayerKind.Float3x4:
                return "float3x4" == TypeName;
            case LayerKind.Float4x4:
                return "float4x4" == TypeName;
            default:
                return false;
        }
    }

    public override string ToString()
    {
        // Writes an optional row_major prefix, the type and the name, with the array length in
        // brackets for arrays, then the offset and size inside a trailing comment.
        if (this.ArrayLength == 0)
            return TextBuilder.CreateReader("#@ #; // offset: #, size: #").Arg(this.RowMajor ? "row_major " : "", (TextEscaper)null).Arg(this.TypeName, (TextEscaper)null).Arg(this.Name, (TextEscaper)null).Arg((long)this.Offset, NumberStyle.Default).Arg((long)this.Size, NumberStyle.Default);
        else
            return TextBuilder.CreateTokenizer("#@ #[#]; // offset: #, size: #").Arg(this.RowMajor ? "row_major " : "", (TextEscaper)null).Arg(this.TypeName, (TextEscaper)null).Arg(this.Name, (TextEscaper)null).Arg((long)this.ArrayLength, NumberStyle.Default).Arg((long)this.Offset, NumberStyle.Default).Arg((long)this.Size, NumberStyle.Default);
    }

    /// <summary>
    /// Name, type, offset, size and array length must all agree, but RowMajor is not compared, so
    /// two variables that differ only in that field count as the same; ConstantBuffer.MatchesLayout
    /// uses this check for each position.
    /// </summary>
    internal bool IsSameAs(ShaderVariable other)
    {
        if (ReferenceEquals(other, this))
            return true;

        if ((object)other == null)
            return false;

        if (this.Name != other.Name)
            return false;

        if (this.TypeName != other.TypeName)
            return false;

        if (this.Offset != other.Offset)
            return false;

        if (this.Size != other.Size)
            return false;

        if (this.ArrayLength != other.ArrayLength)
            return false;

        return true;
    }
}
