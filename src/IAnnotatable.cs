/// <summary>A declaration that can carry attributes.</summary>
internal interface IAnnotatable : ContextBase
{
    /// <summary>The attribute of that name; null when the declaration has none.</summary>
    AttributedSymbol FindAttribute(string name);
}
