using System;

/// <summary>Text to be parsed, addressed by character offsets; maps offsets to lines and columns.</summary>
internal partial class SourceText
{
    private readonly string text;
    private int[] lineStarts;

    public SourceText(string text)
    {
        this.text = text ?? "";
    }

    public int Length => text.Length;

    /// <summary>The character at <paramref name="offset"/>, or '\0' outside the text.</summary>
    public char CharAt(int offset) => offset >= 0 && offset < text.Length ? text[offset] : '\0';

    /// <summary>The text of <paramref name="range"/> (start inclusive, end exclusive), clipped to the text.</summary>
    public string GetText(Point range)
    {
        int start = Math.Max(0, range.Start);
        int end = Math.Min(text.Length, range.End);
        return end > start ? text.Substring(start, end - start) : "";
    }

    /// <summary>Zero-based line and column of <paramref name="offset"/>.</summary>
    public void GetPosition(int offset, out int line, out int column)
    {
        if (lineStarts == null)
        {
            int count = 1;
            for (int i = 0; i < text.Length; i++)
                if (text[i] == '\n')
                    count++;
            var starts = new int[count];
            for (int i = 0, n = 1; i < text.Length; i++)
                if (text[i] == '\n')
                    starts[n++] = i + 1;
            lineStarts = starts;
        }
        offset = Math.Max(0, Math.Min(offset, text.Length));
        line = Array.BinarySearch(lineStarts, offset);
        if (line < 0)
            line = ~line - 1;
        column = offset - lineStarts[line];
    }

    public override string ToString() => text;
}
