using System.Text;

internal static partial class InlineText
{
    /// <summary>
    /// The plain text of the inline nodes of a container: the text of text runs, monospace runs,
    /// literals and links, a line feed per line break; images give no text.
    /// </summary>
    public static string GetText(InlineContainer<InlineNode> container)
    {
        StringBuilder sb = new StringBuilder();
        IReadOnlyArray<InlineNode> items = container.Items;
        for (int i = 0; i < items.Length; i++)
        {
            switch (items.Get(i))
            {
                case TextNode text: sb.Append(text.Text); break;
                case MonospaceNode monospace: sb.Append(monospace.Text); break;
                case LiteralNode literal: sb.Append(literal.Text); break;
                case LinkNode link: sb.Append(link.Text); break;
                case LineBreakNode _: sb.Append('\n'); break;
            }
        }
        return sb.ToString();
    }
}
