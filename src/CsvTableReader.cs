internal sealed partial class CsvTableReader<T0, T1> : TableReaderBase<T0, T1>
    where T0 : struct
    where T1 : struct, IComponentLayout<T0>
{
    IReadOnlyList<string> _columnNames;
    /// <summary>
    /// One-based number of the row being parsed, incremented before parsing so error messages name
    /// the current row.
    /// </summary>
    int _rowIndex;
    readonly T1 _layout;
    /// <summary>
    /// Component-major buffer holding one row as _values[component][0], which Build then reads as
    /// column 0.
    /// </summary>
    double[][] _values;

    public override int ColumnCount => _columnNames.Length;

    public override string GetColumnName(int index) => _columnNames.GetAt(index);

    /// <summary>
    /// Returns false with a default value once ReadRow yields null; otherwise each layout component
    /// takes its mapped CSV column, is parsed and passed through ApplyTransform, and the layout
    /// assembles the result.
    /// </summary>
    public override bool TryReadNext(out T0 value)
    {
        var row = _reader.ReadRow();

        if (row == null)
        {
            value = default;
            return false;
        }

        _rowIndex++;

        for (var index = 0; index < _layout.ComponentCount; index++)
            _values[index][0] = ApplyTransform(index, ParseValue(row, GetColumnIndex(index)));

        value = _layout.Build(_values, 0);
        return true;
    }

    /// <summary>
    /// The reader is disposed once and nulled so a repeated release skips it.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (_reader != null)
        {
            _reader.Dispose();
            _reader = null;
        }

        _columnNames = null;
        _values = null;

        base.ReleaseResources();
    }

    [HotPath]
    double ParseValue([ArrayParam] string[] row, int column)
    {
        // An unmapped component (column -1) yields NaN, which ApplyTransform replaces with the
        // component's configured value.
        if (column < 0)
            return MathUtil.NaN;

        var value = NumberParser.ParseDoubleOrDefault(row[column], MathUtil.NaN);

        // Text that does not parse, or parses to a non-finite value, aborts the read with an
        // invalid-file error citing the text, row and column; a column beyond the known names is
        // shown as n/a.
        if (!MathUtil.IsFinite(value))
            throw ArchiveIoException.ForInvalidFile(
                    "TableGeoPathReaderCsv.Value",
                    _reader.Path,
                    "CSV",
                    TextBuilder.CreateReader("Bad value '#' for # in CSV row #, column # ('#')")
                        .Arg(row[column], (TextEscaper)null)
                        .Arg(GetColumnName(column), (TextEscaper)null)
                        .Arg((long)_rowIndex, NumberStyle.None)
                        .Arg((long)column, NumberStyle.None)
                        .Arg(_columnNames == null || column >= _columnNames.Length ? "n/a" : _columnNames.GetAt(column), (TextEscaper)null));

        return value;
    }
}
