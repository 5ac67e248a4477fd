/// <summary>Reads the boolean values of project properties.</summary>
internal static class BoolText
{
    /// <summary>True for "true", false for "false" (in any case, around white space), null for any other text.</summary>
    public static bool? Parse(string text)
    {
        bool value;
        return text != null && bool.TryParse(text.Trim(), out value) ? value : null;
    }
}
