using System;

/// <summary>StringUtil members that use <see cref="Point"/> ranges.</summary>
internal static partial class StringUtil
{
    /// <summary>The range of <paramref name="line"/> between its first and last non-blank character (up to <paramref name="end"/>, -1 for all); empty when blank.</summary>
    public static Point kod(string line, int end)
    {
        int last = end < 0 || end > line.Length ? line.Length : end;
        int first = 0;
        while (first < last && char.IsWhiteSpace(line[first]))
            first++;
        while (last > first && char.IsWhiteSpace(line[last - 1]))
            last--;
        return first == last ? Point.Empty : Point.Create(first, last);
    }
}
