using System;
using System.IO;

internal sealed partial class CommandLineSplitter
{
    private Reader reader;

    /// <summary>
    /// The fields of the row being read.
    /// </summary>
    private ArrayList<string> parts;

    /// <summary>
    /// Ring of the next three characters; position is -1 until the first fill.
    /// </summary>
    private int[] lookahead;

    private int position;

    /// <summary>
    /// The field being read.
    /// </summary>
    private CharArrayBuilder current;

    private string[] pending;

    private readonly char separator;

    private readonly char quote;

    private readonly char commentChar;

    FilePath ErrorContext.ajng => Source;

    /// <summary>
    /// Splits the rows of text read from source; the splitter owns text and disposes it.
    /// </summary>
    public CommandLineSplitter(FilePath source, TextReader text, char separator = ',', char quote = '"', char commentChar = '#')
    {
        reader = new Reader(source, text);
        parts = new ArrayList<string>(12);
        lookahead = new int[3];
        position = -1;
        current = new CharArrayBuilder(32);
        this.separator = separator;
        this.quote = quote;
        this.commentChar = commentChar;
    }

    /// <summary>
    /// The characters of a text, with the path they come from.
    /// </summary>
    private sealed class Reader : IDisposable
    {
        private readonly TextReader text;

        public readonly FilePath Source;

        public Reader(FilePath source, TextReader text)
        {
            Source = source;
            this.text = text;
        }

        /// <summary>
        /// The next character, or -1 at the end of the text.
        /// </summary>
        public int Read() => text.Read();

        public void Dispose() => text.Dispose();
    }
}
