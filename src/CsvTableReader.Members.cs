using System;
using System.IO;
using System.Text;

internal sealed partial class CsvTableReader<T0, T1>
{
    RowReader _reader;

    /// <summary>Opens a CSV file whose first row names the columns.</summary>
    public CsvTableReader(FilePath path)
    {
        _reader = new RowReader(path);
        var names = new ArrayList<string>(12);
        var header = _reader.ReadRow();
        if (header != null)
        {
            foreach (var name in header)
                names.Add(name.Trim());
        }
        _columnNames = names;
        _layout = default;
        _values = new double[_layout.ComponentCount][];
        for (var index = 0; index < _values.Length; index++)
            _values[index] = new double[1];
    }

    /// <summary>Reads the comma-separated rows of a text file; fields may be double-quoted.</summary>
    sealed class RowReader : IDisposable
    {
        readonly TextReader _text;

        public readonly FilePath Path;

        public RowReader(FilePath path)
        {
            Path = path;
            _text = new StreamReader(path.ToString(), Encoding.UTF8);
        }

        /// <summary>The fields of the next non-blank line, or null at the end.</summary>
        public string[] ReadRow()
        {
            string line;
            do
            {
                line = _text.ReadLine();
                if (line == null)
                    return null;
            }
            while (line.Trim().Length == 0);

            var fields = new System.Collections.Generic.List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted)
                {
                    // A doubled quote inside a quoted field stands for one quote.
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                        field.Append(line[++i]);
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }

        public void Dispose() => _text.Dispose();
    }
}
