/// <summary>
/// Validation rule that applies only to AnnotatedStatement nodes and requires an annotation for the
/// language of its category. The annotation key is CPP, CS, HLSL or GLSL, chosen by masking Flags
/// with StyleFlags.LanguageMask. Other node kinds return NotApplicable, and a category outside
/// these four languages passes with None.
/// </summary>
internal sealed class NativeCodeRule : ModelRule
{
    internal NativeCodeRule(StyleFlags category)
        : base(1, category | StyleFlags.None)
    {
    }

    /// <inheritdoc />
    public override OptionFlags Validate(SymbolNode node, ErrorCollector errors)
    {
        AnnotatedStatement element = node as AnnotatedStatement;
        if (element == null)
        {
            return OptionFlags.NotApplicable;
        }

        string nativeCode;
        switch (Flags & StyleFlags.LanguageMask)
        {
        case StyleFlags.Cpp:
            nativeCode = "CPP";
            break;

        case StyleFlags.CSharp:
            nativeCode = "CS";
            break;

        case StyleFlags.Hlsl:
            nativeCode = "HLSL";
            break;

        case StyleFlags.Glsl:
            nativeCode = "GLSL";
            break;

        default:
            nativeCode = null;
            break;
        }

        if (nativeCode != null
            && !element.Annotations.ContainsKey(nativeCode))
        {
            // A missing annotation is reported at the member "Code" and fails the node.
            errors.AtMember("Code", CreateError(node, "missing native code: " + nativeCode), null);
            return OptionFlags.Failed;
        }

        return OptionFlags.None;
    }
}
