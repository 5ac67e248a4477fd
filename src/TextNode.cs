/*
 * Models a run of inline text with an emphasis style. Whitespace runs are collapsed to single
 * spaces, and leading or trailing whitespace is kept as the StartSpaced and EndSpaced flags.
 * Setting Text runs WordTokenizer.Split, which builds the collapsed string, the flags and the word
 * ranges used by GetWord. Read and Write persist text, style and flags, and EmitSource writes the
 * escaped text inside the style's tags. WordTokenizer also tracks spacing across consecutive runs
 * to decide whether a run should start with a space.
 */
using System;

#pragma warning disable 1591

internal sealed partial class TextNode : ContentNode, ISpacingSource, InlineNode, IContentNode, ISerializable, IDescribable, CodeNode
{
	private BlockKind flags;
	private EmphasisKind style;
	private string text;
	/// <summary>
	/// Ranges into text, one per word, filled by the Text setter.
	/// </summary>
	private Point[] words;

	public BlockKind Flags { get {return flags;} }
	public override bool IsEmpty { get {return text.Length==0;} }

	public EmphasisKind Style {
		get {return style;}
		set {style = value;}
	}

	public string Text {
		get {return text;}
		set {
			var normalized = StringUtil.Coalesce(value, "", false);
			var wordList = new ArrayList<Point>(12);
			var split = WordTokenizer.Split(normalized, wordList);
			words = wordList.ToArray();
			text = split.First;
			flags = split.Second;
		}
	}

	public int WordCount { get {return words.Length;} }

	public TextNode(): base(Descriptor)
		{Text = "";}

	public override void Accept(IContentVisitor visitor, object state)
		{if(visitor!=null) visitor.VisitText(this, state);}

	public override ISerializable Read(int version, BinaryStream2 stream)
	{
		Text = stream.ReadString();
		style = (EmphasisKind)stream.ReadUInt8();
		// Flags are read after the Text setter has computed its own, so the stored flags replace
		// them.
		flags = (BlockKind)stream.ReadUInt8();
		return this;
	}

	public override void Write(int version, BinaryStream2 stream)
	{
		stream.WriteString(text);
		stream.WriteByte((sbyte)style);
		stream.WriteByte((sbyte)flags);
	}

	public override void Validate(ErrorCollector errors)
	{
		// Text from whitespace-only input is empty but carries EndSpaced, so it passes; only empty
		// text with no flags fails.
		if(text.Length == 0 && flags == 0) {
			errors.Add("Text", ConfigMessageFactory.Required(), null);
		}
	}

	public string GetWord(int index)
	{
		var word = words[index];
		return text.Substring(word.Start, word.Length);
	}

	public override void EmitSource(CodeWriter writer, ScopedSettings settings)
	{
		string open, close;
		switch(style) {
			case EmphasisKind.Bold: open = @"<b>"; close = @"</b>";  break;
			case EmphasisKind.Italic: open = "<i>"; close = "</i>";  break;
			case EmphasisKind.Code: open = "<c>"; close = "</c>";  break;
			case EmphasisKind.Underline: open = "<u>"; close = "</u>";  break;
			case EmphasisKind.Normal: open=null; close=null;  break;
			// An unknown style is reported and nothing is written.
			default: TinmanException.ReportUnknownItem("TextNode.WriteSourceCode", "TextStyle", (int)style);  return;
		}
		if(open != null)  writer.Write(open, false);
		if((Flags & BlockKind.StartSpaced) != 0)  writer.Space(true);
		writer.Write(InlineText.Escape(text, false), WriteMode.MethodBodyStart);
		if((Flags & BlockKind.EndSpaced) != 0)  writer.Space(true);
		if(close != null)  writer.Write(close, false);
	}

	public static readonly ReadContext Descriptor = new ComponentFormatOf<TextNode>("TextNode", 21);
}

internal sealed partial class WordTokenizer
{
	private BlockKind flags;
	private bool pending;
	private bool trailingSpace;

	public BlockKind Flags { get {return flags;} }
	public bool HasPendingSpace { get {return pending;} }

	public WordTokenizer(WordTokenizer source=null)
	{
		if(source!=null) {
			flags = source.flags;
			pending = source.pending;
			trailingSpace = source.trailingSpace;
		} else  this.Reset();
	}

	public static Pair<string, BlockKind> Split(string text, IMatchTest<Point> words=null)
	{
		CharArrayBuilder sb;
		int length;
		// Empty input returns empty text with no flags.
		if((length=text.Length)==0)  return Pair<string, BlockKind>.Create("", 0);
		sb = new CharArrayBuilder(32);
		int start, pos;
		start = pos=0;
		BlockKind result = 0;
		// For "  ab  cd ", the leading run sets StartSpaced and "ab" gets range 0–2. The inner run
		// appends one space, then "cd" gets range 3–5. The trailing run sets EndSpaced, and the
		// result is "ab cd".
		while(true) {
			bool spaced = false;
			for(; pos<length && CharCategories.IsWhiteSpace(text[pos]); pos++)  spaced=true;
			if(pos == length) {
				// start is still 0 only when no word has been found, so whitespace-only input
				// leaves the loop here and is handled after it.
				if(start <= 0)  break;
				result |= BlockKind.EndSpaced;
				break;
			}
			if(spaced) {
				if(start == 0)  result |= BlockKind.StartSpaced;
				else  sb.Append(' ', 1);
			}
			if(pos == length)  break;
			start = pos++;
			for(; pos<length && !CharCategories.IsWhiteSpace(text[pos]); pos++)  ;
			// The word range is measured in output coordinates, taken before the word is appended.
			if(words != null)  words.Add(Point.FromRange(sb.Length, (sb.Length + pos - start)));
			sb.Append(text.Substring(start, pos-start));
			if(pos == length)  break;
			start=pos;
		}
		// Whitespace-only input yields empty text flagged EndSpaced.
		if(start==0 && pos==length && sb.Length==0)  return Pair<string, BlockKind>.Create("", BlockKind.EndSpaced);
		return Pair<string, BlockKind>.Create(sb.ToString(), result);
	}

	public bool ApplyState(ISpacingSource source=null)  {return ApplyFlags(source!=null ? source.Spacing : 0);}

	public bool ApplyFlags(BlockKind value)
	{
		// A space is due when the previous run ended spaced or this run starts spaced, unless
		// pending suppresses it. For example, after an EndSpaced run, a value of 0 returns true
		// and adds StartSpaced to Flags.
		bool spaced = (trailingSpace || (value & BlockKind.StartSpaced) != 0) && !pending;
		pending = false;
		trailingSpace = (value & BlockKind.EndSpaced) != 0;
		flags = value;
		if(spaced)  flags |= BlockKind.StartSpaced;
		return spaced;
	}

	public void Reset()
	{
		// Pending suppresses the space before the next run is applied.
		pending = true;
		trailingSpace = false;
	}

	public WordTokenizer MarkPending()
	{
		pending = true;
		return this;
	}
}
