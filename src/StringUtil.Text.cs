/// <summary>StringUtil members that the text builders call.</summary>
internal static partial class StringUtil
{
    /// <summary>The string of count chars of chars from offset on.</summary>
    public static string StringOf(char[] chars, int offset, int count) => NewString(chars, offset, count);

    /// <summary>The value, or fallback when it is null or empty.</summary>
    public static string OrFallback(string value, string fallback) => OrDefault(value, fallback, false);
}
