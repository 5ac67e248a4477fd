internal static class SourceCodeExtensions {
    public static string ToSourceCode(this CodeNode b, int mw = 100, string sp = "  ", FormatOptions flags = FormatOptions.None) {
        return ToSourceCode(b, null, mw, sp, flags);
    }
    public static string ToSourceCode(this CodeNode b, ScopedSettings settings, int mw = 100, string sp = "  ", FormatOptions flags = FormatOptions.None) {
        try {
            var sb = new MemoryTextStream(1024L);
            using (var p = new CodeWriter(sb, mw, sp, flags)) {
                // A null settings argument is replaced with an empty ScopedSettings for this call
                // only.
                b.WriteTo(p, settings ?? new ScopedSettings());
                p.Flush();
                return sb.ToString();
            }
        } catch (TinmanException e) {
            // The exception is handed to FromNative and null is returned, so callers must handle a
            // null result.
            TinmanException.FromNative("ICodeOutputExtensions.ToSourceCode", e);
            return null;
        }
    }
}
