/// <summary>
/// Validates a configuration node against input text, wrapping a string in a TokenReader and
/// passing null through as no input.
/// </summary>
internal static class PsiNodeExtensions {
    public static void ValidateNode(this ConfigNode @this, string path) {
        var input = path == null ? null : TokenReader.Create(path);
        ValidateNode(@this, input);
    }
    public static void ValidateNode(this ConfigNode @this, SourceText input) {
        ModelLoader.Validate(@this, "IPsiNodeExtensions.ValidateThrowInput", input, null, null);
    }
}
