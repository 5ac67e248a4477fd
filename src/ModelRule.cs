/// <summary>
/// Base for validation rules that check one syntax element at a time. Each rule carries a flags
/// value that combines its category with its numeric index.
/// </summary>
internal abstract class ModelRule
{
    [Singleton]
    public static readonly ModelRule NameRule2 = new NameRule();
    [Singleton]
    public static readonly ModelRule UnresolvedReferenceRule2 = new UnresolvedReferenceRule();
    [Singleton]
    public static readonly ModelRule CppCodeRule = new NativeCodeRule(StyleFlags.Cpp);
    [Singleton]
    public static readonly ModelRule CSharpCodeRule = new NativeCodeRule(StyleFlags.CSharp);
    [Singleton]
    public static readonly ModelRule HlslCodeRule = new NativeCodeRule(StyleFlags.Hlsl);
    [Singleton]
    public static readonly ModelRule GlslCodeRule = new NativeCodeRule(StyleFlags.Glsl);

    private readonly StyleFlags flags;

    /// <summary>
    /// Gets the rule ID for the current rule.
    /// </summary>
    [Indexed]
    public StyleFlags Flags
    {
        get
        {
            return flags;
        }
    }

    /// <summary>
    /// Returns a string representation of the rule ID.
    /// </summary>
    public sealed override string ToString()
    {
        // The flags value is formatted as a four-digit number after the CX prefix, so index 1 in
        // category None gives the text CX0001.
        return TextBuilder.CreateParser("CX#").Finish((long)flags, NumberStyle.FourDigits);
    }

    /// <summary>
    /// Provides a base constructor for initializing the rule.
    /// </summary>
    /// <param name="index">The numeric index for the rule within a particular validation step, for example <c>1</c> in rule <c>CX0001</c>.</param>
    /// <param name="category">The category for this rule, for example <see cref="StyleFlags.CSharp"/>.</param>
    protected ModelRule(int index, StyleFlags category)
    {
        // The index is ORed into the category bits, so the index must stay clear of the category
        // bits or the two will mix. NameRule and every NativeCodeRule all use index 1, which
        // leaves the category as the only thing that tells them apart.
        flags = category | (StyleFlags)index;
    }

    /// <summary>
    /// Creates a <see cref="ConfigMessageFactory"/> instance for reporting a bad code model error.
    /// </summary>
    /// <param name="element">The AST element with the error.</param>
    /// <param name="details">The description of the error.</param>
    /// <returns>A <see cref="ConfigMessageFactory"/> instance that describes a validation error.</returns>
    protected ConfigMessageFactory CreateError(SymbolNode element, string details)
    {
        // The message is built as "[CX0001] details" and trimmed, and it carries the offending
        // element as its source.
        ConfigMessageFactory result = ConfigMessageFactory.Create(TextBuilder.CreateEncoder("[CX#] #").Fill((long)flags, NumberStyle.FourDigits).Finish(details, null).Trim(), ConfigMessageKind.Error);
        result.Source = element;
        return result;
    }

    /// <summary>
    /// Verifies the consistency of the individual syntax element.
    /// </summary>
    /// <param name="node">The syntax element to validate.</param>
    /// <param name="errors">A collector for diagnostics found when validating the code model.</param>
    [Synchronized]
    public abstract OptionFlags Validate(SymbolNode node, ErrorCollector errors);
}
