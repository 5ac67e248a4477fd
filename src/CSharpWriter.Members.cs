internal sealed partial class CSharpWriter
{
    /// <summary>
    /// Passed to an accessor body that is written inline, on the property's line.
    /// </summary>
    private static readonly object InlineBlockContext = new object();

    /// <summary>
    /// Passed to an argument, so that it is written with its out or ref keyword.
    /// </summary>
    private static readonly object ParameterContext = new object();

    /// <summary>
    /// Writes a name as a documentation cref takes it: qualified, without the leading "::".
    /// </summary>
    void writeQualifiedName(Context name)
    {
        string text = name.ToString();
        Writer2.WriteText(text.StartsWith("::") ? text.Substring(2) : text);
    }
}
