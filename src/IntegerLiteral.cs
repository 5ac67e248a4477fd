using System.Globalization;

/// <summary>An integer literal of a Cx expression: decimal or hexadecimal, int or long.</summary>
internal sealed class IntegerLiteral : Literal
{
    private readonly long value;
    private readonly bool hex;
    private readonly bool isLong;

    /// <param name="value">The value.</param>
    /// <param name="hex">True for the 0x form, whose digits are an unsigned bit pattern.</param>
    /// <param name="isLong">True for the L suffix.</param>
    public IntegerLiteral(long value, bool hex, bool isLong)
    {
        this.value = value;
        this.hex = hex;
        this.isLong = isLong;
    }

    public override PredefinedType Kind => isLong ? PredefinedType.Long : PredefinedType.Int;

    public long Value => value;

    /// <summary>True for the 0x form, which writes the bits of the value as an unsigned number.</summary>
    public bool IsUnsigned => hex;

    public bool IsHex => hex;

    public bool IsLong => isLong;

    public override void Accept(IVisitor visitor, object state = null) => visitor.Visit(this, state);

    /// <summary>As written: "42", "0x1F" or "42L".</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.BeginToken(true);
        writer.Write(hex ? "0x" + value.ToString("X", CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture), false);
        if (isLong)
            writer.Write("L", false);
        writer.EndToken();
    }
}
