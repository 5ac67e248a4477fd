using System;
using System.Globalization;

/// <summary>Character classes, line separators and short number formats for display.</summary>
internal static partial class CharCategories
{
    public static bool IsWhitespace(char c) => char.IsWhiteSpace(c);

    public static bool IsWhiteSpace(char c) => char.IsWhiteSpace(c);

    /// <summary>True for characters that draw nothing (whitespace, controls, format characters).</summary>
    public static bool IsInvisible(char c) => char.IsWhiteSpace(c) || char.IsControl(c) || char.GetUnicodeCategory(c) == UnicodeCategory.Format;

    /// <summary>The line separator that <paramref name="options"/> asks for ("\n" by default).</summary>
    public static string GetLineSeparator(FormatOptions options) =>
        (options & FormatOptions.CrLf) != 0 ? "\r\n" : (options & FormatOptions.Cr) != 0 ? "\r" : "\n";

    /// <summary>Replaces every line break of <paramref name="text"/> with the separator of <paramref name="options"/>.</summary>
    public static string Normalize(string text, FormatOptions options)
    {
        if (text == null)
            return null;
        string lf = text.Replace("\r\n", "\n").Replace('\r', '\n');
        string separator = GetLineSeparator(options);
        return separator == "\n" ? lf : lf.Replace("\n", separator);
    }

    public static string Normalize(string text) => Normalize(text, FormatOptions.Default);

    /// <summary>Text with control characters replaced by spaces and trimmed (for fixed-size ASCII fields).</summary>
    public static string TrimControls(string text, FormatOptions options)
    {
        var chars = text.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
            if (char.IsControl(chars[i]))
                chars[i] = ' ';
        return new string(chars).Trim();
    }

    /// <summary>Splits <paramref name="text"/> into lines; empty lines are dropped unless <paramref name="keepEmpty"/>.</summary>
    public static string[] GetLines(string text, bool keepEmpty)
    {
        string[] lines = Normalize(text ?? "", FormatOptions.Default).Split('\n');
        return keepEmpty ? lines : Array.FindAll(lines, line => line.Length > 0);
    }

    public static string Format(double value, int decimals) => value.ToString("F" + Math.Max(0, decimals), CultureInfo.InvariantCulture);

    /// <summary>Seconds as h:mm:ss with <paramref name="decimals"/> fractional digits.</summary>
    public static string FormatTime(double seconds, int decimals)
    {
        string sign = seconds < 0 ? "-" : "";
        seconds = Math.Abs(seconds);
        long whole = (long)Math.Floor(seconds);
        string fraction = decimals > 0 ? (seconds - whole).ToString("F" + decimals, CultureInfo.InvariantCulture).Substring(1) : "";
        return string.Format(CultureInfo.InvariantCulture, "{0}{1}:{2:00}:{3:00}{4}", sign, whole / 3600, whole / 60 % 60, whole % 60, fraction);
    }

    /// <summary>A byte count in B, KB, MB, GB or TB (1024 steps).</summary>
    public static string FormatByteSize(long bytes)
    {
        string[] units = { "B", "KB", "MB", "GB", "TB" };
        double value = bytes;
        int unit = 0;
        while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
        {
            value /= 1024;
            unit++;
        }
        return unit == 0 ? bytes.ToString(CultureInfo.InvariantCulture) + " B" : value.ToString("0.##", CultureInfo.InvariantCulture) + " " + units[unit];
    }
}
