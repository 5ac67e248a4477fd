/// <summary>Represents a data source that wraps an open stream</summary>
internal sealed class StreamSource : DataSource
{
    private readonly FilePath path;
    private readonly BinaryStream stream;

    /// <summary>
    /// A wrapped stream has no configuration form, so it serializes as an empty value.
    /// </summary>
    public override ConfigValue ToConfigValue()
    {
        return ConfigValue.EmptyValue;
    }

    /// <summary>
    /// File-backed only when the wrapped stream reported a path.
    /// </summary>
    public override bool IsFileBacked => !this.path.IsEmpty;

    /// <summary>Gets the path of the wrapped stream</summary>
    public override FilePath Location => this.path;

    /// <summary>Indicates whether this instance is equal to another data source</summary>
    /// <param name="other">The other data source</param>
    public override bool Equals(IFlagged other)
    {
        if (other == this)
        {
            return true;
        }

        if (!(other is StreamSource a))
        {
            return false;
        }

        // Two wrappers are equal only when they wrap the same stream object.
        return this.stream == a.stream;
    }

    /// <summary>Opens a reader for reading binary data from this instance</summary>
    public override BinaryStream OpenStream()
    {
        // Every call derives a new reader from the one wrapped stream.
        BinaryStream reader = this.stream.ToDataStream();

        // A null reader means the wrapped stream was disposed, and this is reported as an I/O
        // error.
        if (reader == null)
        {
            throw ArchiveIoException.ForFileErrorText("FileData_Wrap.OpenStream", this.path, "stream has been disposed");
        }

        return reader;
    }

    /// <summary>Reports an error if the wrapped stream is no longer usable</summary>
    /// <param name="errors">The error collector</param>
    public override void Validate(ErrorCollector errors)
    {
        // A stream that is no longer started is reported as a failure at the root.
        if (!StateExtensions.IsStarted(this.stream))
        {
            errors.Report(ConfigMessageFactory.Failure());
        }
    }

    internal StreamSource(BinaryStream a)
    {
        this.stream = a;
        // The path is captured at construction; later changes to the stream do not change it.
        this.path = a.Path;
    }
}
