using System;

internal sealed partial class AsciidocPageWriter
{
    /// <summary>
    /// Makes a writer of the pages of the types that <paramref name="isIncluded"/> accepts; links
    /// to other types are written as plain text. <paramref name="extraContent"/>, when given,
    /// adds text at the end of each page.
    /// </summary>
    public AsciidocPageWriter(Predicate<DeclarationBase> isIncluded, Action<Context, CodeWriter> extraContent = null)
    {
        _isIncluded = isIncluded;
        _extraContent = extraContent;
    }

    /// <summary>A reference to a parameter in documentation text: its name, in monospace.</summary>
    public void Visit(NameLookupNode node, object context)
    {
      AdocHelper.WriteFormattedText(node.Lookup.RawValue, EmphasisKind.Monospace, BlockKind.Inline);
    }

    /// <summary>
    /// The title of the region (the named member section of its type) that declares
    /// <paramref name="member"/>, as the titles in <see cref="_sections"/>; null outside one.
    /// </summary>
    private static string GetRegion(Symbol member)
    {
      return (member.Parent as AttributeSection)?.Name.Value;
    }
}
