/// <summary>
/// The layout of written source code: the line width a code writer wraps at and the text of one
/// level of indent. Stored as a serializable object.
/// </summary>
internal sealed class CodeStyle : ISerializable
{
    private int maxWidth = 100;
    private string indentUnit = "    ";

    public int MaxWidth
    {
        get { return maxWidth; }
        set { maxWidth = value; }
    }

    public string IndentUnit
    {
        get { return indentUnit; }
        set { indentUnit = value ?? "    "; }
    }

    public ReadContext Schema => Descriptor;

    public int ChildCount => 0;

    public int TotalCount => 1;

    /// <summary>A code writer with this style.</summary>
    public CodeWriter CreateWriter(Base85Encoding output, FormatOptions options) => new CodeWriter(output, maxWidth, indentUnit, options);

    public ISerializable Decode(int version, BinaryStream2 stream)
    {
        maxWidth = stream.ReadInt32();
        indentUnit = stream.ReadString() ?? "    ";
        return this;
    }

    public void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteInt32(maxWidth);
        stream.WriteString(indentUnit);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<CodeStyle>("CodeStyle", 1);
}
