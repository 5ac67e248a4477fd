internal sealed partial class ConstantSymbol
{
    MethodName PrimitiveType.ReferenceName => name;

    /// <summary>As declared: "int count = 0", or "int count" without a value.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        type.Emit(writer, settings);
        writer.Space(true).Write(name.ToString(), false);
        if (value != null)
        {
            writer.Space(true).Write("=", false).Space(true);
            value.Emit(writer, settings);
        }
    }
}
