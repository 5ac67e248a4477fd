using System.Collections.Generic;

/// <summary>
/// Wraps a name provider so that a name which is a reserved word of the generated language gets a
/// trailing underscore ("class" becomes "class_").
/// </summary>
internal sealed class EscapingNameProvider : NameProvider
{
    private static readonly HashSet<string> ReservedWords = new HashSet<string>
    {
        "abstract", "assert", "boolean", "break", "byte", "case", "catch", "char", "class", "const",
        "continue", "default", "do", "double", "else", "enum", "extends", "final", "finally", "float",
        "for", "goto", "if", "implements", "import", "instanceof", "int", "interface", "long", "native",
        "new", "package", "private", "protected", "public", "return", "short", "static", "strictfp",
        "super", "switch", "synchronized", "this", "throw", "throws", "transient", "try", "void",
        "volatile", "while", "true", "false", "null", "var", "record", "yield"
    };

    private readonly NameProvider inner;
    private readonly bool alwaysRewrite;

    public EscapingNameProvider(NameProvider inner, bool alwaysRewrite)
    {
        this.inner = inner;
        this.alwaysRewrite = alwaysRewrite;
    }

    public bool AlwaysRewriteName => alwaysRewrite;

    public string GetFieldName(Symbol field) => Escape(inner.GetFieldName(field));

    public string GetMemberName(ParameterDeclaration member) => Escape(inner.GetMemberName(member));

    public string GetClassName(DeclarationBase declaration, bool useQualifiers = false) => Escape(inner.GetClassName(declaration, useQualifiers));

    private static string Escape(string name)
    {
        return name != null && ReservedWords.Contains(name) ? name + "_" : name;
    }
}
