using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A utility class for writing indented and wrapped source text.
/// </summary>
internal sealed partial class SourceWriter : IDisposable
{
	/// <summary>
	/// Counts consecutive line ends with no text between them, so WriteBlankLines can top up to the
	/// requested number instead of always adding more.
	/// </summary>
	private int blankLines;
	private readonly int maxWidth;
	private int lineIndex;
	/// <summary>
	/// Holds text, whitespace and break marks of the current line until it is known whether the
	/// line must wrap; whitespace has level -1, text 0, break marks 1 or higher.
	/// </summary>
	private readonly Deque<Segment> segments;
	private Stack<GroupMarker> groups;
	private bool suppressWrap;
	private bool wrapEnabled;
	private bool isEOL;
	private char indentChar;
	private bool isContinued;
	private int indentSize;
	private int indentLevel;
	private int wrapIndent;
	private string currentLine;
	private int tabWidth;
	private GroupMarker? lastGroup;
	private int lineCount;
	private Stack<string> pushed;
	/// <summary>
	/// Highest break level in the pending segments; while it is above zero new text is queued
	/// rather than written straight out.
	/// </summary>
	private int pendingBreak;
	/// <summary>
	/// True once the indentation and prefix of the current line are written, so they are never
	/// written twice.
	/// </summary>
	private bool emitted;
	private TextWriter writer;

	/// <summary>
	/// Initializes a new <see cref="SourceWriter"/> instance.
	/// </summary>
	/// <param name="writer">The output stream.</param>
	/// <param name="maxWidth">The maximum line width.</param>
	public SourceWriter(TextWriter writer, int maxWidth)
	{
		this.writer = writer;
		this.maxWidth = maxWidth;
		this.indentChar = ' ';
		this.indentSize = 2;
		this.tabWidth = 2;
		this.wrapIndent = 2;
		this.emitted = false;
		this.isEOL = true;
		this.wrapEnabled = true;
		this.segments = new Deque<Segment>(256);
		this.pushed = new Stack<string>();
		this.groups = new Stack<GroupMarker>();
	}

	/// <summary>
	/// Gets the maximum line width after which text is wrapped.
	/// </summary>
	public int LineWidth => this.maxWidth;

	/// <summary>
	/// Gets the current column in the output.
	/// </summary>
	public int CurrentColumn => this.lineIndex + this.CurrentLineWidth;

	/// <summary>
	/// Gets or sets a value indicating whether line breaks are suppressed.
	/// </summary>
	public bool SuppressWrap
	{
		get
		{
			return this.suppressWrap;
		}
		set
		{
			this.suppressWrap = value;
		}
	}

	/// <summary>
	/// Sets a value indicating whether wrapping is enabled.
	/// </summary>
	public bool WrapEnabled
	{
		set
		{
			if (this.suppressWrap)
			{
				// Turning wrapping off while breaks are suppressed leaves a break mark at the
				// switch point.
				if (this.wrapEnabled && !value)
				{
					// Lifts the suppression for a moment so that a break can be marked.
					this.suppressWrap = false;
					this.MarkBreak(1);
					this.suppressWrap = true;
				}

				// Turning wrapping back on writes out what was queued while it was off.
				if (!this.wrapEnabled && value)
				{
					// Writes the pending segments.
					this.FlushSegments(false);
				}
			}

			this.wrapEnabled = value;
		}
	}

	/// <summary>
	/// Gets or sets the character used for indentation.
	/// </summary>
	public char IndentChar
	{
		get
		{
			return this.indentChar;
		}
		set
		{
			this.indentChar = value;
		}
	}

	/// <summary>
	/// Gets or sets the number of characters used for each indentation.
	/// </summary>
	public int IndentWidth
	{
		get
		{
			return this.indentSize;
		}
		set
		{
			this.indentSize = value;
		}
	}

	/// <summary>
	/// Gets or sets the current indentation level.
	/// </summary>
	public int IndentLevel
	{
		get
		{
			return this.indentLevel;
		}
		set
		{
			if (this.indentLevel == value)
			{
				return;
			}

			this.indentLevel = value;
			// A new indentation level starts fresh, so the next line gets no continuation indent.
			this.isContinued = false;
		}
	}

	/// <summary>
	/// Sets the number of indentations used for a wrapped line.
	/// </summary>
	public int ContinuationIndent { set { this.wrapIndent = value; } }

	/// <summary>
	/// Gets or sets the prefix written at the start of each line.
	/// </summary>
	public string CurrentLine
	{
		get
		{
			return this.currentLine;
		}
		set
		{
			this.currentLine = value;
		}
	}

	/// <summary>
	/// Sets the width of one indentation used when measuring a line.
	/// </summary>
	public int TabWidth { set { this.tabWidth = value; } }

	/// <summary>
	/// Gets the number of lines written.
	/// </summary>
	public int LineCount => this.lineCount;

	/// <summary>
	/// Splits the given text into lines.
	/// </summary>
	/// <param name="text">The text to split.</param>
	/// <returns>The lines in the text.</returns>
	[HotPath]
	public static string[] SplitLines(string text)
	{
		// CRLF is replaced before lone CR; the other order would turn each CRLF into two line
		// ends.
		text = text.Replace("\r\n", "\n"); // CRLF
		text = text.Replace("\r", "\n");   // CR

		return text.Split(new char[] { '\n' });
	}

	/// <inheritdoc/>
	public void Dispose()
	{
		if (this.writer != null)
		{
			// Pending segments must reach the writer before it is closed, or the last partial line
			// is lost.
			this.FlushSegments(true);
			this.writer.Flush();
			this.writer.Close();
			this.writer.Dispose();

			this.writer = null;
		}

		this.pushed = null;
		this.groups = null;
	}

	/// <summary>
	/// Decreases the indentation and finishes the current line.
	/// </summary>
	public void Outdent()
	{
		// Queued text is flushed while the old level still applies, since the level only affects
		// lines not yet indented.
		this.FlushSegments(true);
		this.indentLevel--;

		if (!this.isEOL)
		{
			this.EndLine();
		}
	}

	/// <summary>
	/// Finishes the current line and increases the indentation.
	/// </summary>
	public void Indent()
	{
		if (!this.isEOL)
		{
			this.EndLine();
		}

		this.indentLevel++;
	}

	/// <summary>
	/// Restores the prefix replaced by <see cref="PushPrefix(string, bool)"/>.
	/// </summary>
	public void PopPrefix()
	{
		this.currentLine = this.pushed.Pop();
	}

	/// <summary>
	/// Sets the prefix written at the start of each line.
	/// </summary>
	/// <param name="prefix">The new prefix.</param>
	/// <param name="append"><c>true</c> to append to the current prefix.</param>
	public void PushPrefix(string prefix, bool append = false)
	{
		this.pushed.Push(this.currentLine);

		if (!append || this.currentLine == null)
		{
			this.currentLine = prefix;
			return;
		}

		this.currentLine += prefix;
	}

	/// <summary>
	/// Finishes the current line.
	/// </summary>
	public void EndLine()
	{
		if (this.suppressWrap)
		{
			return;
		}

		// A line with a prefix but no text still gets its prefix, trimmed, so blank comment lines
		// read " *" with no trailing space.
		if (!this.emitted && this.currentLine != null)
		{
			this.WriteIndentation(this.isEOL);
		}

		this.FlushSegments(true);

		// isEOL still set here means the line held no text, so it counts as one more blank line in
		// a row.
		if (this.isEOL)
		{
			this.blankLines++;
		}
		else
		{
			this.blankLines = 0;
		}

		this.WriteNewLine();
		this.isContinued = false;
		this.lastGroup = null;
	}

	/// <summary>
	/// Ensures that the given number of blank lines is written.
	/// </summary>
	/// <param name="count">The number of blank lines.</param>
	public void WriteBlankLines(int count = 1)
	{
		if (count < 1 || this.suppressWrap)
		{
			return;
		}

		this.FlushPending();

		// Loops only until the run of blank lines reaches count; for example 1 blank line already
		// and count 2 writes one more.
		while (this.blankLines < count)
		{
			this.EndLine();
		}
	}

	/// <summary>
	/// Finishes the current line if it holds any text.
	/// </summary>
	public void FlushPending()
	{
		if (!this.isEOL)
		{
			this.EndLine();
		}
	}

	/// <summary>
	/// Writes the given text.
	/// </summary>
	/// <param name="text">The text to write.</param>
	public void WriteText(string text)
	{
		this.WriteLines(text, false);
	}

	/// <summary>
	/// Writes each line of the given text.
	/// </summary>
	/// <param name="text">The text to write.</param>
	/// <param name="trim"><c>true</c> to drop the surrounding whitespace while line breaks are suppressed.</param>
	public void WriteLines(string text, bool trim)
	{
		string[] lines = SplitLines(text);
		bool keepWhitespace = !trim || !this.suppressWrap;

		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
			{
				this.EndLine();
			}

			string line = lines[i];
			string trimmedStart = line.TrimStart();
			string trimmed = trimmedStart.TrimEnd();

			// An all-whitespace line is written whole as the trimmed part, so it still passes
			// through the blank-skipping rules below.
			if (trimmed.Length == 0)
			{
				trimmedStart = trimmed = line;
			}

			// Leading and trailing whitespace go as separate segments so they can be dropped at a
			// wrap, or skipped when trim is set while breaks are suppressed.
			if (keepWhitespace && line.Length > trimmedStart.Length)
			{
				this.WriteText(line.Substring(0, line.Length - trimmedStart.Length), false);
			}

			this.WriteText(trimmed, true);

			if (keepWhitespace && trimmedStart.Length > trimmed.Length)
			{
				this.WriteText(trimmedStart.Substring(trimmed.Length), true);
			}
		}
	}

	/// <summary>
	/// Writes formatted text.
	/// </summary>
	/// <param name="text">The format of the text.</param>
	/// <param name="value">The values to insert into the <see paramref="text"/>.</param>
	public void WriteFormat(string text, params object[] value)
	{
		this.WriteLines(string.Format(text, value), false);
	}

	/// <summary>
	/// Fills the rest of the line with the given character and finishes it.
	/// </summary>
	/// <param name="ch">The character to write.</param>
	public void PadToWidth(char ch)
	{
		if (this.suppressWrap && char.IsWhiteSpace(ch))
		{
			return;
		}

		// Example: width 80 at column 72 writes 8 characters; at or past the width nothing is
		// written and the line is not ended.
		int count = this.maxWidth - this.CurrentColumn;

		if (count <= 0)
		{
			return;
		}

		this.WriteIndentation(false);
		this.FlushSegments(false);

		this.lineIndex += count;

		while (count-- > 0)
		{
			this.writer.Write(ch);
		}

		this.WriteNewLine();
	}

	/// <summary>
	/// Writes the given text and finishes the line.
	/// </summary>
	/// <param name="text">The text to write.</param>
	public void Write(string text)
	{
		this.WriteLine(text, false);
	}

	/// <summary>
	/// Writes each line of the given text and finishes the line.
	/// </summary>
	/// <param name="text">The text to write.</param>
	/// <param name="trim"><c>true</c> to drop the surrounding whitespace while line breaks are suppressed.</param>
	public void WriteLine(string text, bool trim)
	{
		this.WriteLines(text, trim);
		this.EndLine();
	}

	/// <summary>
	/// Writes formatted text and finishes the line.
	/// </summary>
	/// <param name="text">The format of the text.</param>
	/// <param name="value">The values to insert into the <see paramref="text"/>.</param>
	public void WriteLineFormat(string text, params object[] value)
	{
		this.WriteLines(string.Format(text, value), false);
		this.EndLine();
	}

	/// <summary>
	/// Closes the group started last.
	/// </summary>
	public void EndGroup()
	{
		GroupMarker marker = this.groups.Pop();

		// Two equal closers in a row get a space between them when spaced, so nested angle groups
		// end in "> >" rather than ">>".
		if (marker.Spaced && this.lastGroup.HasValue && this.lastGroup.Value.Prefix == marker.Prefix)
		{
			this.WriteText(" ", true);
		}

		this.WriteText(marker.Prefix);
		this.lastGroup = marker;
	}

	/// <summary>
	/// Starts a new group.
	/// </summary>
	/// <param name="start">The string to write.</param>
	/// <param name="end">The string to write when the group finishes.</param>
	/// <param name="spaced">Whether equal closing strings are separated by a space.</param>
	public void BeginGroup(string start, string end, bool spaced)
	{
		this.groups.Push(new GroupMarker(end, spaced));
		this.WriteText(start);
	}

	/// <summary>
	/// Starts a new group using the angled brackets.
	/// </summary>
	/// <param name="spaced">Whether equal closing strings are separated by a space.</param>
	public void BeginAngleGroup(bool spaced = true)
	{
		this.BeginGroup("<", ">", spaced);
	}

	/// <summary>
	/// Starts a new parenthesized group.
	/// </summary>
	public void BeginParenGroup()
	{
		this.BeginGroup("(", ")", false);
	}

	/// <summary>
	/// Starts a new square-bracket group.
	/// </summary>
	public void BeginBracketGroup()
	{
		this.BeginGroup("[", "]", false);
	}

	/// <summary>
	/// Starts a new curly group.
	/// </summary>
	public void BeginBraceGroup()
	{
		this.BeginGroup("{", "}", false);
	}

	/// <summary>
	/// Writes a space.
	/// </summary>
	public void Space()
	{
		this.SpaceIfNeeded(false);
	}

	/// <summary>
	/// Writes a space unless at the start of a line.
	/// </summary>
	/// <param name="soft"><c>true</c> to skip the space while line breaks are suppressed.</param>
	public void SpaceIfNeeded(bool soft)
	{
		if (this.isEOL)
		{
			return;
		}

		if (this.suppressWrap && soft)
		{
			return;
		}

		this.WriteText(" ", true);
	}

	/// <summary>
	/// Marks a position at which the line may be broken.
	/// </summary>
	/// <param name="level">The level of the break.</param>
	public void MarkBreak(int level = 1)
	{
		if (this.suppressWrap || this.isEOL || level <= 0)
		{
			return;
		}

		// Drop weaker break marks
		int size = this.segments.Count;

		while (size-- > 0)
		{
			Segment value = this.segments.PopFront();

			if (value.Text != null || value.BreakLevel > level)
			{
				this.segments.PushBack(value);
			}
		}

		this.segments.PushBack(new Segment(level));
		this.pendingBreak = MathUtil.Max(this.pendingBreak, level);
	}

	/// <summary>
	/// Gets the width of the indentation and prefix not yet written.
	/// </summary>
	private int CurrentLineWidth
	{
		get
		{
			int width = 0;

			if (this.emitted)
			{
				return width;
			}

			if (!this.suppressWrap)
			{
				// Measured with tabWidth while WriteIndentation writes indentSize characters, so
				// the two should match for the column to be exact.
				width += this.indentLevel * this.tabWidth;
			}

			if (this.currentLine == null)
			{
				if (!this.suppressWrap && this.isContinued)
				{
					width += this.wrapIndent * this.tabWidth;
				}
			}
			else
			{
				width += this.currentLine.Length;
			}

			return width;
		}
	}

	/// <summary>
	/// Writes the pending segments.
	/// </summary>
	/// <param name="trimEnd">
	/// <c>true</c> to drop trailing whitespace and break marks first.
	/// </param>
	private void FlushSegments(bool trimEnd)
	{
		if (trimEnd)
		{
			// Trailing whitespace and break marks go; lineIndex is reduced by their length so the
			// column stays right.
			while (this.segments.Count > 0 && this.segments.PeekBack().BreakLevel != 0)
			{
				this.lineIndex -= this.segments.PopBack().Length;
			}
		}

		if (this.segments.Count == 0)
		{
			return;
		}

		while (this.segments.Count > 0)
		{
			this.Flush(this.segments.PopFront().Text);
		}

		// A flushed line has nothing left to wrap at.
		this.pendingBreak = 0;
		this.isEOL = false;
	}

	/// <summary>
	/// Creates a new break.
	/// </summary>
	private void WriteNewLine()
	{
		this.writer.WriteLine();
		this.lineIndex = 0;
		this.isEOL = true;
		this.lineCount++;

		this.pendingBreak = 0;
		this.emitted = false;
	}

	/// <summary>
	/// Writes the indentation and prefix of the current line.
	/// </summary>
	/// <param name="trimPrefix"><c>true</c> to trim the end of the prefix.</param>
	private void WriteIndentation(bool trimPrefix)
	{
		if (this.emitted)
		{
			return;
		}

		// lineIndex gets the indentation width only here, so CurrentColumn stops adding
		// CurrentLineWidth once emitted is set.
		this.lineIndex += this.CurrentLineWidth;
		this.emitted = true;

		if (!this.suppressWrap)
		{
			int count = this.indentLevel * this.indentSize;

			for (int i = 0; i < count; i++)
			{
				this.writer.Write(this.indentChar);
			}
		}

		if (this.currentLine == null)
		{
			if (this.suppressWrap || !this.isContinued)
			{
				return;
			}

			// Wrapped lines without a prefix get wrapIndent extra indentation steps, 2 by default.
			int count = this.wrapIndent * this.indentSize;

			for (int i = 0; i < count; i++)
			{
				this.writer.Write(this.indentChar);
			}

			return;
		}

		this.writer.Write(trimPrefix ? this.currentLine.TrimEnd() : this.currentLine);
	}

	/// <summary>
	/// Writes the given text to the document.
	/// </summary>
	/// <param name="text">The text to write.</param>
	private void Flush(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}

		this.WriteIndentation(false);
		this.writer.Write(text);
	}

	/// <summary>
	/// Adds text to the current line, wrapping it at a marked break if needed.
	/// </summary>
	/// <param name="text">The text to write.</param>
	/// <param name="skipBlank"><c>true</c> to skip blank text at the start of a line.</param>
	private void WriteText(string text, bool skipBlank)
	{
		// Wrapping is only checked while a break mark is pending, or while both wrapEnabled and
		// suppressWrap are set.
		if ((this.wrapEnabled && this.suppressWrap) || this.pendingBreak > 0)
		{
			if (this.CurrentColumn + text.Length > this.maxWidth)
			{
				// Wrapping is done at the pending break
				this.WriteIndentation(false);

				int previous = 0;

				// Finds the first segment at the pending break level; previous ends just past it.
				while (previous < this.segments.Count)
				{
					if (this.segments.GetAt(previous++).BreakLevel == this.pendingBreak)
					{
						break;
					}
				}

				int next = previous;

				// Steps back over marks and whitespace before that break, so next counts only the
				// segments that stay on this line.
				for (; next > 0; next--)
				{
					if (this.segments.GetAt(next - 1).BreakLevel == 0)
					{
						break;
					}
				}

				// previous now counts the trailing whitespace and marks to discard at the break.
				previous -= next;

				while (next-- > 0)
				{
					Segment segment = this.segments.PopFront();

					if (segment.Text != null)
					{
						this.writer.Write(segment.Text);
					}
				}

				while (previous-- > 0)
				{
					this.segments.PopFront();
				}

				// Drop whitespace and break marks at the start of the next line
				while (this.segments.Count > 0 && this.segments.PeekFront().BreakLevel != 0)
				{
					this.segments.PopFront();
				}

				this.WriteNewLine();

				this.isContinued = true;

				this.pendingBreak = 0;
				// The remaining segments move to the new line, so its pending level, column and
				// text state are rebuilt from them.
				foreach (Segment segment in this.segments)
				{
					this.pendingBreak = MathUtil.Max(this.pendingBreak, segment.BreakLevel);

					if (segment.Text != null)
					{
						this.isEOL = false;
					}

					this.lineIndex += segment.Length;
				}
			}
		}

		if (skipBlank && this.isEOL && string.IsNullOrWhiteSpace(text))
		{
			return;
		}

		// Blank text is always queued so that it can be trimmed at a line end or a wrap.
		if (this.pendingBreak > 0 || StringUtil.IsBlank(text))
		{
			this.segments.PushBack(new Segment(text));
		}
		else
		{
			this.FlushSegments(false);
			this.Flush(text);
		}

		this.lineIndex += text.Length;
		this.isEOL = false;
		this.lastGroup = null;
	}

	/// <summary>
	/// Stores the closing string of an open group.
	/// </summary>
	[SecondMarkerAttribute2]
	private struct GroupMarker
	{
		/// <summary>
		/// The string written when the group finishes.
		/// </summary>
		public readonly string Prefix;

		/// <summary>
		/// Whether equal closing strings are separated by a space.
		/// </summary>
		public readonly bool Spaced;

		/// <summary>
		/// Initializes a new <see cref="SourceWriter.GroupMarker"/> instance.
		/// </summary>
		/// <param name="prefix">The string written when the group finishes.</param>
		/// <param name="spaced">Whether equal closing strings are separated by a space.</param>
		public GroupMarker(string prefix, bool spaced)
		{
			this.Prefix = prefix;
			this.Spaced = spaced;
		}
	}

	/// <summary>
	/// Stores a pending piece of a line.
	/// </summary>
	[SecondMarkerAttribute2]
	private struct Segment
	{
		/// <summary>
		/// Gets the level of a break mark; -1 for whitespace, 0 for text.
		/// </summary>
		public readonly int BreakLevel;

		/// <summary>
		/// Gets the text written by this segment.
		/// </summary>
		public readonly string Text;

		/// <summary>
		/// Gets the length of the text written by this segment.
		/// </summary>
		public int Length
		{
			get
			{
				if (this.Text != null)
				{
					return this.Text.Length;
				}

				return 0;
			}
		}

		/// <summary>
		/// Initializes a new <see cref="SourceWriter.Segment"/> instance.
		/// </summary>
		/// <param name="text">The text to write.</param>
		public Segment(string text)
		{
			this.Text = text;
			// Null or blank text counts as whitespace, -1, so trimming at line ends and wraps
			// removes it.
			this.BreakLevel = StringUtil.IsBlank(text) ? -1 : 0;
		}

		/// <summary>
		/// Initializes a new <see cref="SourceWriter.Segment"/> instance.
		/// </summary>
		/// <param name="level">The level of the break mark.</param>
		public Segment(int level)
		{
			this.Text = null;
			this.BreakLevel = level;
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			return this.Text ?? "";
		}
	}
}
