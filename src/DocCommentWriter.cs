/*
 * Builds a block of text in a StringBuilder line by line, tracking the current column, a line
 * counter and an indent depth so a caller can ask whether output still fits a target width. Each
 * line starts with a fixed prefix followed by mIndentBlocks runs of the indent character. A caller
 * takes a snapshot with PushState, writes speculatively, asks CanBreakBefore whether that
 * overflowed or wrapped, and then calls either RestoreState, which truncates the buffer back to
 * the snapshot, or DiscardState, which keeps the output. Snapshots sit on a stack, so they are
 * popped in reverse order of pushing.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class DocCommentWriter : DisposableBase
{
    /// <summary>
    /// Column on the current line counted from its very start, prefix and indent included;
    /// CanBreakBefore compares it with mDefaultLine, the full line width.
    /// </summary>
    private int mDocumentLocation;
    private readonly int mDefaultLine;
    private readonly char mIndentCharacter;
    private int mIndentBlocks;
    private string mCachedIndent;
    private readonly int mIndentBlockLength;
    private readonly string mDefaultIndent;
    private int mLineIndex;
    private StringBuilder mBuilder;
    private readonly Stack<WriterState> mDocumentMarkers;
    private WordTokenizer mTokenizer;

    /// <summary>
    /// True when nothing has been written after the prefix and indent on this line. Example: an
    /// 8-character prefix and two blocks of length 2 give true at column 12.
    /// </summary>
    public bool AtLineStart => mDocumentLocation == mIndentBlocks * mIndentBlockLength + mDefaultIndent.Length;

    public DocCommentWriter(int defaultLine, char indentCharacter, int indentBlockLength, int indentBlocks, string indent) : base(false)
    {
        mDefaultLine = defaultLine;
        mIndentCharacter = indentCharacter;
        mIndentBlockLength = indentBlockLength;
        mDefaultIndent = indent;
        mBuilder = new StringBuilder();
        mIndentBlocks = indentBlocks;
        mDocumentMarkers = new Stack<WriterState>();
        mTokenizer = new WordTokenizer(null);
        // The indent string has to exist before the first line is opened; the constructor then
        // starts that line with prefix and indent, so the first write already lands at the right
        // column.
        InvokeIndentBlockLengthUpdateMethod();
        mBuilder.Append(indent);
        mDocumentLocation += indent.Length;
        mBuilder.Append(mCachedIndent);
        mDocumentLocation += mCachedIndent.Length;
    }

    public void PushState()
    {
        mDocumentMarkers.Push(new WriterState(mLineIndex, mDocumentLocation, mIndentBlocks, mBuilder.Length, new WordTokenizer(mTokenizer)));
    }

    public void DiscardState()
    {
        mDocumentMarkers.Pop();
    }

    public void Outdent()
    {
        bool atLineStart = AtLineStart;

        mIndentBlocks--;

        InvokeIndentBlockLengthUpdateMethod();

        if (!atLineStart)
        {
            NewLine();
        }
        else
        {
            // The line holds only indentation, so rather than leaving a blank line the last
            // block's characters are cut from the buffer. With an 8-character prefix and block
            // length 2, the column drops from 12 to 10, which matches AtLineStart at the new
            // depth.
            mBuilder.Remove(mBuilder.Length - mIndentBlockLength, mIndentBlockLength);
            mDocumentLocation -= mIndentBlockLength;
        }
    }

    public void Indent()
    {
        mIndentBlocks++;

        InvokeIndentBlockLengthUpdateMethod();

        NewLine();
    }

    public void NewLine()
    {
        TrimTrailingSpace();

        mBuilder.AppendLine();
        mDocumentLocation = 0;
        mLineIndex++;

        mBuilder.Append(mDefaultIndent);
        mDocumentLocation += mDefaultIndent.Length;
        mBuilder.Append(mCachedIndent);
        mDocumentLocation += mCachedIndent.Length;

        mTokenizer.MarkPending();
    }

    /// <summary>
    /// Returns true when the next output should begin a new line. With allowLineSplits, one column
    /// is added for the separating space unless the buffer already ends in whitespace. If word does
    /// not fit in the columns left, only the part that would overflow is checked, and closing
    /// punctuation keeps the word on this line. Example: width 100 and column 98 plus 1 leave 1
    /// column; for "x)." the overflow is ")." so the result is false, and for "foo" it is "oo" so
    /// the result is true.
    /// </summary>
    public bool CanBreakBefore(bool allowLineSplits = false, string word = null)
    {
        int docLocation = mDocumentLocation;

        if (allowLineSplits && !EndsInSpace())
        {
            docLocation++;
        }

        if (word != null)
        {
            int charsLeft = MathUtil.Max(0, mDefaultLine - docLocation);
            if (charsLeft < word.Length)
            {
                switch (word.Substring(MathUtil.Min(charsLeft, word.Length)))
                {
                    case @")!":
                    case @"),":
                    case @").":
                    case @"):":
                    case @");":
                    case @")?":
                    case @"!":
                    case @")":
                    case @",":
                    case @".":
                    case @":":
                    case @";":
                    case @"?":
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        if (docLocation > mDefaultLine)
        {
            return true;
        }

        // Inside an open snapshot, any line break since PushState counts as not fitting, so the
        // caller rewinds and lays the content out another way.
        if (mDocumentMarkers.Count > 0)
        {
            if (mLineIndex > mDocumentMarkers.Peek().savedLine)
            {
                return true;
            }
        }

        return false;
    }

    public void RestoreState()
    {
        WriterState marker = mDocumentMarkers.Pop();

        mLineIndex = marker.savedLine;
        mDocumentLocation = marker.savedColumn;
        mIndentBlocks = marker.savedIndent;
        mTokenizer = marker.savedSpace;

        mBuilder.Remove(marker.bufferLength, mBuilder.Length - marker.bufferLength);

        InvokeIndentBlockLengthUpdateMethod();
    }

    public void MarkSpace()
    {
        mTokenizer.MarkPending();
    }

    public override string ToString()
    {
        return mBuilder.ToString();
    }

    public void TrimTrailingSpace()
    {
        // Trimming stops at the larger of the snapshot's saved column and prefix plus indent, so
        // the prefix's own trailing space survives. Example: an 8-character prefix, no indent and
        // "ab  " at column 12 loses both spaces and stops at "b". The column counter is not
        // changed.
        int length = MathUtil.Max(mDocumentMarkers.Count == 0 ? 0 : mDocumentMarkers.Peek().savedColumn, mDefaultIndent.Length + mCachedIndent.Length);

        int count = mDocumentLocation - length;
        while (count-- > 0 && char.IsWhiteSpace(mBuilder[mBuilder.Length - 1]))
        {
            mBuilder.Remove(mBuilder.Length - 1, 1);
        }
    }

    public void Write(string text, BlockKind flags = BlockKind.None)
    {
        if (text.Length > 0 && char.IsWhiteSpace(text[0]))
        {
            flags |= BlockKind.TrimStart;
            text = text.TrimStart();
        }

        if (text.Length > 0 && char.IsWhiteSpace(text[text.Length - 1]))
        {
            flags |= BlockKind.TrimEnd;
            text = text.TrimEnd();
        }

        // Whitespace-only input writes at most one space, and none when the buffer already ends in
        // whitespace or the tokenizer has a pending space.
        if (text.Length == 0)
        {
            if (EndsInSpace() || mTokenizer.HasPendingSpace)
            {
                return;
            }

            mBuilder.Append(' ');
            mDocumentLocation++;
            mTokenizer.MarkPending();

            return;
        }

        // ApplyFlags receives the trim flags recorded above and decides whether a space is written
        // before the text.
        if (mTokenizer.ApplyFlags(flags))
        {
            mBuilder.Append(' ');
            mDocumentLocation++;
        }

        if (text.Length == 0)
        {
            return;
        }

        text = text.Replace("\r\n", "\n");
        text = text.Replace("\r", "\n");

        bool split = false;
        foreach (string str in text.Split('\n'))
        {
            if (split)
            {
                NewLine();
            }

            // At a line start, each input line loses up to the current indent width of leading
            // whitespace. Example: with one block of length 2, "a\n    b" writes "a", breaks, then
            // writes "  b".
            int index = 0;
            if (AtLineStart)
            {
                // Remove base indentation from input.
                while (index < mIndentBlocks * mIndentBlockLength && index < str.Length
                                                                  && char.IsWhiteSpace(str[index])) index++;
            }

            mBuilder.Append(str.Substring(index));
            mDocumentLocation += str.Length - index;
            split = true;
        }
    }

    protected override void ReleaseResources()
    {
        mBuilder = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Must run after every change to mIndentBlocks. If Outdent takes the depth below zero, the
    /// negative count makes the string constructor throw ArgumentOutOfRangeException.
    /// </summary>
    private void InvokeIndentBlockLengthUpdateMethod()
    {
        mCachedIndent = new string(mIndentCharacter, mIndentBlockLength * mIndentBlocks);
    }

    private bool EndsInSpace()
    {
        return mBuilder.Length > 0 && char.IsWhiteSpace(mBuilder[mBuilder.Length - 1]);
    }

    /// <summary>
    /// Snapshot consumed by RestoreState; bufferLength is the length to which the buffer is cut
    /// back.
    /// </summary>
    private struct WriterState
    {
        internal readonly int bufferLength;

        internal readonly int savedColumn;

        internal readonly int savedIndent;

        internal readonly int savedLine;

        internal readonly WordTokenizer savedSpace;

        public WriterState(int lineIndex, int documentLocation, int indentBlocks, int stringBuilderIndex, WordTokenizer tokenizer)
        {
            savedLine = lineIndex;
            savedColumn = documentLocation;
            savedIndent = indentBlocks;
            bufferLength = stringBuilderIndex;
            savedSpace = tokenizer;
        }
    }
}
