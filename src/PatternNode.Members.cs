internal abstract partial class PatternNode
{
    /// <summary>
    /// Whether the rule can succeed without consuming input.
    /// </summary>
    public bool MatchesEmpty => CanMatchEmpty;

    /// <summary>
    /// Whether a failure of this rule is worth reporting on its own: true for the rules that read
    /// input characters.
    /// </summary>
    public virtual bool Capture => false;

    /// <summary>
    /// Whether the rule accepts the single character c.
    /// </summary>
    public bool Match(char c) => StartsWith(c);

    /// <summary>Same as <see cref="Match(char)"/>.</summary>
    public bool MatchesChar(char c) => StartsWith(c);
}
