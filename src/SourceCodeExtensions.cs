/// <summary>
/// Renders a code node as source text through a CodeWriter over an in-memory stream, with width,
/// indent unit and format options.
/// </summary>
internal static class SourceCodeExtensions {
    public static string ToSourceCode(this CodeNode node, int maxWidth = 100, string indentUnit = "  ", FormatOptions flags = FormatOptions.None) {
        return ToSourceCode(node, null, maxWidth, indentUnit, flags);
    }
    public static string ToSourceCode(this CodeNode node, ScopedSettings settings, int maxWidth = 100, string indentUnit = "  ", FormatOptions flags = FormatOptions.None) {
        try {
            var sb = new MemoryTextStream(1024L);
            using (var p = new CodeWriter(sb, maxWidth, indentUnit, flags)) {
                // Missing settings are replaced by an empty ScopedSettings; the writer is flushed
                // before the buffer is read.
                node.WriteTo(p, settings ?? new ScopedSettings());
                p.Flush();
                return sb.ToString();
            }
        } catch (TinmanException e) {
            // A TinmanException is passed to FromNative, and null is returned if that call
            // returns.
            TinmanException.FromNative("ICodeOutputExtensions.ToSourceCode", e);
            return null;
        }
    }
}
