/// <summary>
/// A text translation rule of a <see cref="TextEscaper"/>.
/// </summary>
internal interface IEscapeRule
{
    /// <summary>
    /// Writes the translation of the text at startIndex to output and returns the position after
    /// it, or returns startIndex unchanged when the rule does not apply there.
    /// </summary>
    int Match(string source, int startIndex, CharArrayBuilder output);

    /// <summary>
    /// The rule that undoes this one, or null when it can't be undone.
    /// </summary>
    IEscapeRule Inverse();
}
