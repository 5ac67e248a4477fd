internal partial interface CodeNode
{
    /// <summary>Writes the node as source text, in the context of the settings.</summary>
    void WriteTo(CodeWriter writer, ScopedSettings settings);
}
