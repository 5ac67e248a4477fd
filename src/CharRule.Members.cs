internal sealed partial class CharRule
{
    /// <summary>
    /// A character within the rule's range is copied as it is, so no later rule translates it.
    /// Applying the rule twice gives the same text, which is why it is its own inverse.
    /// </summary>
    public override int Match(string source, int startIndex, CharArrayBuilder output)
    {
        if (startIndex >= source.Length)
            return startIndex;
        var ch = source[startIndex];
        if (!point.Contains(ch))
            return startIndex;
        output.Append(ch, 1);
        return startIndex + 1;
    }
}
