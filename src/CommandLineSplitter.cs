/*
 * Splits text from a reader into rows of trimmed fields, returning one row per SplitArguments call
 * and null at end of input. Characters come through a three-slot circular lookahead buffer that is
 * filled on first use. Peek reads the slot at `position`, and Advance refills that slot from the
 * reader before moving on. ReadRow collects characters in `current` and finished fields in
 * `parts`. It handles separators, quoted fields with doubled-quote escapes, comment lines that
 * start with `commentChar`, and CR, LF or CRLF line ends.
 */
using System;

/// <summary>
/// Splits delimited text rows into fields.
/// </summary>
internal sealed partial class CommandLineSplitter : DisposableBase, ErrorContext
{
    #region Properties

    #region Source
    /// <summary>
    /// Gets the source.
    /// </summary>
    public FilePath Source => reader.Source;
    #endregion // Source

    #region SplitArguments

    /// <summary>
    /// Reads the next row and returns its fields.
    /// </summary>
    public string[] SplitArguments()
    {
        // IsAtEnd reads the lookahead, so the buffer must be filled before it is checked.
        FillLookahead();

        if (IsAtEnd())
        {
            return null;
        }

        if (!ReadRow())
        {
            // ReadRow returns false when only blank lines or comments remain before end of input.
            return null;
        }

        // The fields are copied before `parts` is cleared, so the returned array is not affected
        // by the next row.
        var result = parts.ToArray();

        parts.Clear();

        return result;
    }
    #endregion // SplitArguments

    #region Base overrides

    protected override void ReleaseResources()
    {
        if (reader != null)
        {
            reader.Dispose();
            reader = null;
        }

        parts = null;
        lookahead = null;
        current = null;
        pending = null;

        base.ReleaseResources();
    }

    #endregion // Base overrides

    #endregion // Properties

    #region Methods

    #region IsAtEnd

    /// <summary>
    /// Determines whether the end of the input has been reached.
    /// </summary>
    private bool IsAtEnd()
    {
        // The reader returns -1 at end of input, and that value stays in the slot once reached.
        return lookahead[position] == -1;
    }
    #endregion // IsAtEnd

    #region FillLookahead

    /// <summary>
    /// Fills the initial buffer.
    /// </summary>
    private void FillLookahead()
    {
        // A negative `position` marks the buffer as not yet filled; once filled, this returns at
        // once.
        if (position >= 0)
        {
            return;
        }

        position = 0;

        for (int i = 0; i < lookahead.Length; i++)
        {
            lookahead[i] = reader.Read();
        }
    }
    #endregion // FillLookahead

    #region Advance

    /// <summary>
    /// Moves to the next character.
    /// </summary>
    private void Advance()
    {
        // The consumed slot is refilled with the next character, so the three slots always hold
        // the next three characters; the modulo 3 requires `lookahead` to have exactly three slots
        // (for example, position 2 wraps to 0).
        lookahead[position] = reader.Read();

        position = (position + 1) % 3;
    }
    #endregion // Advance

    #region ReadRow

    /// <summary>
    /// Reads the row.
    /// </summary>
    private bool ReadRow()
    {
        while (true)
        {
            if (IsAtEnd())
            {
                // At end of input the pending field is added, unless the row has no fields and no
                // text at all, in which case no row is produced.
                var last = current.ToString().Trim();

                current.Clear();

                if (parts.Length == 0 && last.Length == 0)
                {
                    return false;
                }

                parts.Add(last);

                break;
            }

            var ch = Peek();

            // Leading spaces are skipped only at the start of a field; trailing spaces are removed
            // later by Trim.
            if (current.Length == 0)
            {
                while (ch == ' ')
                {
                    Advance();

                    ch = Peek();
                }
            }

            // A comment is recognised only at the very start of a row; everything up to the line
            // end is skipped, and SkipLineEnd also returns true at end of input, so the loop
            // always stops.
            if (ch == commentChar &&
                parts.Length == 0 &&
                current.Length == 0)
            {
                do
                {
                    Advance();
                }
                while (!SkipLineEnd());

                continue;
            }

            // A separator ends the field: its trimmed text is added and the separator is consumed.
            if (ch == separator)
            {
                parts.Add(current.ToString().Trim());

                current.Clear();

                Advance();
            }
            else if (ch == quote && current.Length == 0)
            {
                // A quote opens a quoted field only at the start of a field, and the text runs to
                // the closing quote; a doubled quote gives one quote character (for example,
                // "a""b" gives a"b). Without a closing quote, the text runs to end of input.
                Advance();

                while ((ch = Take()) >= 0)
                {
                    if (ch == quote)
                    {
                        if (Peek() != quote)
                        {
                            break;
                        }

                        Advance();
                        current.Append(quote, 1);
                    }
                    else
                    {
                        current.Append((char)ch, 1);
                    }
                }
            }
            else
            {
                // A line end finishes the row; a blank line before any field is skipped, so empty
                // lines never produce rows.
                if (SkipLineEnd())
                {
                    var field = current.ToString().Trim();

                    current.Clear();

                    if (parts.Length == 0)
                    {
                        if (field.Length == 0)
                            continue;
                    }

                    parts.Add(field);

                    break;
                }

                // Guards against appending the -1 end marker as a character.
                if (ch >= 0)
                {
                    current.Append((char)ch, 1);
                }

                Advance();
            }

            continue;
        }

        return true;
    }
    #endregion // ReadRow

    #region SkipLineEnd

    /// <summary>
    /// Skips a line end, if present, and tells whether the row ends here.
    /// </summary>
    private bool SkipLineEnd()
    {
        // Returns true at end of input without advancing, returns true after consuming CR, LF or
        // CRLF, and otherwise returns false, leaving the position unchanged.
        var next = Peek();

        if (next != -1)
        {
            switch (next)
            {
                case '\r': // CR
                    Advance();
                    if (Peek() == '\n') // CR LF
                    {
                        Advance();
                    }
                    return true;
                case '\n': // LF
                    Advance();
                    return true;
            }
        }
        else
        {
            return true;
        }

        return false;
    }
    #endregion // SkipLineEnd

    #region Peek

    /// <summary>
    /// Returns the current character without consuming it.
    /// </summary>
    private int Peek()
    {
        return lookahead[position];
    }
    #endregion // Peek

    #region Take

    /// <summary>
    /// Returns the current character and moves to the next one.
    /// </summary>
    private int Take()
    {
        var next = lookahead[position];

        Advance();

        return next;
    }
    #endregion // Take
    #endregion // Methods
}
