/*
 * Serializable error report holding an id, a UTC timestamp and a map of named binary sections
 * ordered by ordinal name comparison. A caller opens a section with BeginSection and writes
 * through the returned writer. Those bytes stay in a memory stream until the next BeginSection or
 * Encode flushes them into the map. Encode writes the id, the timestamp, the section count and
 * each name with its length-prefixed bytes, and Decode reads the same layout back after releasing
 * whatever it held. WriteDumpFile saves the whole dump to a file named from the timestamp and the
 * id.
 */
using System;

internal sealed class ErrorDump : ElementBase
{
    /// <summary>
    /// Format descriptor passed to the base class by both constructors.
    /// </summary>
    public static readonly ReadContext Descriptor = new ComponentFormatOf<ErrorDump>("TinmanErrorDump", 144);

    private Guid128 id;

    [Borrowed]
    private IDictionaryBase<string, ByteBuffer> sections;

    private string sectionName;

    [Borrowed]
    private MemoryDataStream sectionStream;

    private string timestamp;

    [Factory]
    [Configure]
    public static ErrorDump Create(string id)
    {
        return Create(Guid128.Parse(id));
    }

    [Factory]
    [Configure]
    public static ErrorDump Create(Guid128 id)
    {
        return new ErrorDump(id);
    }

    /// <summary>
    /// Old section buffers and any open section stream are disposed first, and the pending section
    /// name is dropped, so an unflushed section from before the decode is discarded.
    /// </summary>
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        if (sections != null) {
            DictionaryDisposer<string, ByteBuffer>.DisposeValues(sections);
            sections = null;
        }

        sectionName = null;
        if (sectionStream != null) {
            sectionStream.Dispose();
            sectionStream = null;
        }

        sections = new RankedTreeMap<string, ByteBuffer>(StringUtil.OrdinalComparer, 12);
        id = Guid128.Serializer.Read(stream);
        timestamp = stream.ReadString();
        for (int count = stream.ReadInt32(), index = 0; index < count; index++) {
            string name = stream.ReadString();
            // Allocates a buffer of the stored length and fills it completely. A repeated name
            // replaces the earlier buffer, which SetSection disposes.
            ByteBuffer buffer = ByteBuffer.Allocate(stream.ReadInt32());
            stream.ReadAll(buffer);
            this.SetSection(name, buffer);
        }

        return base.Decode(version, stream);
    }

    [Releases]
    public FilePath WriteDumpFile(FilePath directory)
    {
        string time = this.timestamp;
        // Removes dashes and colons and turns spaces into dashes, so a timestamp shaped like
        // 'YYYY-MM-DD hh:mm:ss' becomes 'YYYYMMDD-hhmmss'.
        time = StringUtil.Replace(time, "-", "", 0);
        time = StringUtil.Replace(time, " ", "-", 0);
        time = StringUtil.Replace(time, ":", "", 0);
        string idText = this.id.ToString();
        // The file name has the form tinman-error.<time>.<id>.dump inside the given directory.
        FilePath file = directory.Child(TextBuilder.CreateEncoder("tinman-error.#.#.dump").With(time, default(TextEscaper)).Format(idText, default(TextEscaper)));
        try {
            ShapeFormat.Save(this, file);
        }
        catch (ArchiveIoException e) {
            if (e.ErrorKind == FileErrorCode.AccessDenied) {
                return file;
            }
        }

        return file;
    }

    /// <summary>
    /// The previous section is stored before a new one starts. If that flush throws, the failure
    /// goes to TinmanException.ReportImpossible, and null is returned when the report handler
    /// returns normally. The new section gets a fresh memory stream with an initial capacity of
    /// 65536 bytes.
    /// </summary>
    public BinaryStream2 BeginSection(string name)
    {
        try {
            this.FlushSection();
        }
        catch (ArchiveIoException e) {
            TinmanException.ReportImpossible("TinmanErrorDump.SectionWrite", e);
            return null;
        }

        this.sectionName = name;
        if (this.sectionStream != null) {
            this.sectionStream.Dispose();
            this.sectionStream = null;
        }

        this.sectionStream = new MemoryDataStream(65536);
        return ShapeFormat.OpenWriter(this.sectionStream);
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        // Flushes first so that a section still being written is included in the output.
        this.FlushSection();
        Guid128.Serializer.Write(stream, this.id);
        stream.WriteString(this.timestamp);
        stream.WriteInt32(this.sections.Length);
        foreach (MapEntry<string, ByteBuffer> entry in sections) {
            // Rewinds each buffer so that Remaining covers its full content, which is written as
            // the length prefix before the bytes.
            ByteBuffer buffer = entry.Value.Rewind();
            stream.WriteString(entry.Key);
            stream.WriteInt32(buffer.Remaining);
            stream.WriteBuffer(buffer);
        }

        base.Encode(version, stream);
    }

    [Constructor]
    public ErrorDump() : base(Descriptor)
    {
        this.sections = new RankedTreeMap<string, ByteBuffer>(StringUtil.OrdinalComparer, 12);
        this.timestamp = PlatformInfo.UtcTimestamp;
        this.id = Guid128.Empty;
    }

    private ErrorDump(Guid128 id) : base(Descriptor)
    {
        this.id = id;
        this.sections = new RankedTreeMap<string, ByteBuffer>(StringUtil.OrdinalComparer, 12);
        this.timestamp = PlatformInfo.UtcTimestamp;
    }

    /// <summary>
    /// Takes ownership of the buffer and disposes any buffer it replaces under the same name.
    /// </summary>
    private void SetSection(string name, [Borrowed] ByteBuffer buffer)
    {
        ByteBuffer previous = this.sections.SetValue(name, buffer);
        if (previous != null) {
            previous.Dispose();
        }
    }

    private void FlushSection()
    {
        // No section is open, so there is nothing to store.
        if (this.sectionName == null) {
            return;
        }

        // Switches the stream to reading so that ToBuffer yields the written bytes. The stream
        // object itself stays open until the next BeginSection, Decode or ReleaseResources
        // disposes it.
        this.sectionStream.SwitchToRead();
        this.SetSection(this.sectionName, this.sectionStream.ToBuffer());
        this.sectionName = null;
    }

    protected override void ReleaseResources()
    {
        if (this.sections != null) {
            DictionaryDisposer<string, ByteBuffer>.DisposeValues(this.sections);
            this.sections = null;
        }

        if (this.sectionStream != null) {
            this.sectionStream.Dispose();
            this.sectionStream = null;
        }

        this.sectionName = null;
        this.timestamp = null;
        base.ReleaseResources();
    }
}
