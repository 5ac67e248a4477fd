/// <summary>The parts of a class declaration the shader writers read: documentation and memory layout.</summary>
internal sealed partial class ClassSymbol : PrimitiveType
{
    MethodName PrimitiveType.ReferenceName => Name;

    public DocComment Doc => Documentation;

    /// <summary>
    /// The layout a StructLayout attribute gives (Sequential, Explicit or Auto); without one, structs
    /// are sequential and classes and interfaces have the default layout.
    /// </summary>
    public TypeLayout Layout
    {
        get
        {
            for (int i = 0; i < Attributes.Length; i++)
            {
                AttributeSymbol attribute = Attributes.GetAt(i);
                string name = attribute.Name.LastPart.DisplayText;
                if ((name != "StructLayout" && name != "StructLayoutAttribute") || attribute.Arguments.Length == 0)
                    continue;
                string kind = attribute.Arguments.GetAt(0).ToString();
                if (kind.EndsWith("Explicit"))
                    return TypeLayout.Explicit;
                if (kind.EndsWith("Sequential"))
                    return TypeLayout.Sequential;
                return TypeLayout.Default;
            }
            return Kind < 0 ? TypeLayout.Sequential : TypeLayout.Default;
        }
    }
}
