
/// <summary>Base class of sources that provide binary data</summary>
internal abstract partial class DataSource : IFlagged, ErrorContext, IDescribable, IFactory, System.IEquatable<IFlagged>
{
    public abstract ConfigValue ToConfigValue();

    public abstract bool IsFileBacked { get; }

    public abstract FilePath Location { get; }

    public FilePath Path => Location;

    public abstract bool Equals(IFlagged other);

    public abstract BinaryStream OpenStream();

    public abstract void Validate(ErrorCollector errors);

    /// <summary>
    /// The shared schema used to convert data sources to and from configuration values.
    /// </summary>
    public static IBinder<IFlagged> Schema => DataSourceSchema.Instance.GetInstance();

    /// <summary>Creates a data source for a file</summary>
    [Factory]
    public static IFlagged FromPath(FilePath path, bool makeAbsolute = true)
    {
        FilePath resolved;
        // By default the path is made absolute, so later changes of working directory do not
        // change the file referred to.
        if (makeAbsolute)
        {
            resolved = path.Absolute;
        }
        else
        {
            resolved = path;
        }

        return new FileSource(resolved);
    }

    /// <summary>Creates a data source for a byte array</summary>
    [Factory]
    public static IFlagged FromBytes(sbyte[] data)
    {
        return new ByteDataSource(data);
    }

    /// <summary>Creates a data source for an open stream</summary>
    [Factory]
    public static IFlagged FromStream(BinaryStream stream)
    {
        return new StreamSource(stream);
    }

    /// <summary>Creates a data source for an entry in the zip archive of this instance</summary>
    public IFlagged InZipEntry(string entry)
    {
        return new ZipEntrySource(this, entry);
    }

    protected DataSource()
    {
    }
}

/// <summary>Represents an entry in a zip archive</summary>
internal sealed class ZipEntrySource : DataSource
{
    private readonly IFlagged zip;
    private readonly string entry;

    public override ConfigValue ToConfigValue()
    {
        return DataSourceSchema.Instance.GetInstance().ZipType.Instantiate().NewInstance()
            .SetConfigured("zip", (IFactory)this.zip)
            .SetString("entry", this.entry)
            .Resolve(this);
    }

    public override bool IsFileBacked => false;

    /// <summary>
    /// The entry path is joined under the archive path, so entries show as nested files.
    /// </summary>
    public override FilePath Location
    {
        get
        {
            if (this.entry != null)
            {
                return this.zip.Path.Combine(FilePath.Parse(this.entry));
            }

            return this.zip.Path;
        }
    }

    public override bool Equals(IFlagged other)
    {
        if (other == this)
        {
            return true;
        }

        if (!(other is ZipEntrySource a))
        {
            return false;
        }

        // Equal when both the archive and the entry name match.
        return this.zip.Equals(a.zip) && StringUtil.AreEqual(this.entry, a.entry);
    }

    public override BinaryStream OpenStream()
    {
        // Opens the archive stream first and then locates the entry inside it.
        return BufferedStreamFactory.OpenEntry(this.zip.OpenStream(), this.entry);
    }

    public override void Validate(ErrorCollector errors)
    {
        // Without an archive there is nothing to check, so only the missing value is reported.
        if (this.zip == null)
        {
            errors.Report("zip", ConfigMessageFactory.Required(), null);
            return;
        }

        errors.Report("zip", (IDescribable)this.zip);
    }

    internal ZipEntrySource(IFlagged a, string b)
    {
        this.entry = b;
        this.zip = a;
    }
}

/// <summary>Represents data held in a byte array</summary>
internal sealed class ByteDataSource : DataSource
{
    private readonly sbyte[] data;

    public override ConfigValue ToConfigValue()
    {
        // Bytes are stored as Base85 text, so the data survives text-only configuration.
        return DataSourceSchema.Instance.GetInstance().BytesType.Instantiate().NewInstance()
            .SetString("data", IOUtils.ToBase85(this.data, 0, this.data.Length))
            .Resolve(this);
    }

    public override bool IsFileBacked => false;

    public override FilePath Location => FilePath.Empty;

    /// <summary>
    /// Compares array contents, so separate arrays holding the same bytes are equal.
    /// </summary>
    public override bool Equals(IFlagged other)
    {
        if (!(other is ByteDataSource a))
        {
            return false;
        }

        return ArrayUtil.AreEqual(this.data, a.data);
    }

    public override BinaryStream OpenStream()
    {
        return MemoryDataStream.FromBytes(this.data);
    }

    public override void Validate(ErrorCollector errors)
    {
    }

    internal ByteDataSource(sbyte[] bytes)
    {
        this.data = bytes;
    }
}

/// <summary>The configuration schema of data sources</summary>
internal sealed class DataSourceSchema : ConfiguratorObject<IFlagged>
{
    internal static readonly SingletonBase<DataSourceSchema> Instance = new DefaultSingleton<DataSourceSchema>();

    internal readonly ClassType BytesType;
    internal readonly ClassType PathType;
    private readonly ClassType schema;
    internal readonly ClassType ZipType;

    public override ConfigType Schema => this.schema;

    /// <summary>
    /// Only path values are checked here; a path must exist as either a file or a directory.
    /// </summary>
    public override void Apply(ConfigValue value, ErrorCollector errors)
    {
        if (value.ValueType == this.PathType)
        {
            FilePath path = value.GetPath("path", false);
            if (path == null)
            {
                errors.Report("path", ConfigMessageFactory.Required(), null);
                return;
            }

            bool missing;
            try
            {
                // I/O errors while probing are reported on the path field rather than thrown.
                missing = !PathExtensions.IsDirectory(path) && !PathExtensions.IsFile(path);
            }
            catch (ArchiveIoException e)
            {
                errors.Report("path", ConfigMessageFactory.Failure(e.Message, ConfigMessageKind.Error), null);
                return;
            }

            if (missing)
            {
                errors.Report("path", ConfigMessageFactory.FileNotFound(path, ConfigMessageKind.Error), value);
            }
        }
    }

    protected override IFlagged Deserialize(ConfigValue value)
    {
        var type = value.ValueType;
        if (type == this.PathType)
        {
            return DataSource.FromPath(value.GetPath("path", true), true);
        }

        if (type == this.ZipType)
        {
            IFlagged zip = this.BindMember(value.RequireNonNull(), "zip");
            // The entry name is normalized before use, so equivalent spellings give the same
            // entry.
            string entry = StringUtil.Normalize(value.GetString("entry", false), null, true);
            return zip.InZipEntry(entry);
        }

        if (type == this.BytesType)
        {
            return DataSource.FromBytes(IOUtils.FromBase85(value.GetString("data", true)));
        }

        return base.Deserialize(value);
    }

    [Constructor]
    public DataSourceSchema()
    {
        this.schema = ClassType.NewBuilder("Tinman.Data", TerrainCacheConfig.Instance)
            .Abstract()
            .ResolvedBy(this)
            .Build();

        this.PathType = ClassType.NewBuilder("Tinman.Data.Path", TerrainCacheConfig.Instance)
            .Extends(this.schema)
            .Field("path", ConfigType.Path, "# != null")
            .Build();

        // A zip source nests another data source, so an archive can come from a file, bytes or
        // another zip entry.
        this.ZipType = ClassType.NewBuilder("Tinman.Data.Zip", TerrainCacheConfig.Instance)
            .Extends(this.schema)
            .Field("zip", this.schema, "# != null")
            .Field("entry", ConfigType.String, (ConfigValue)null, (string)null)
            .Build();

        this.BytesType = ClassType.NewBuilder("Tinman.Data.Bytes", TerrainCacheConfig.Instance)
            .Extends(this.schema)
            .Field("data", ConfigType.String, "# != null")
            .Build();
    }
}

/// <summary>Represents a file on disk</summary>
internal sealed class FileSource : DataSource
{
    private readonly FilePath path;

    /// <summary>
    /// Round-trips through the Path type so that FromValueCore rebuilds an equal source.
    /// </summary>
    public override ConfigValue ToConfigValue()
    {
        return DataSourceSchema.Instance.GetInstance().PathType.Instantiate().NewInstance()
            .SetPath("path", this.path)
            .Resolve(this);
    }

    public override bool IsFileBacked => true;

    public override FilePath Location => this.path;

    public override bool Equals(IFlagged other)
    {
        if (other == this)
        {
            return true;
        }

        if (!(other is FileSource a))
        {
            return false;
        }

        // Paths are compared as stored; relative paths are not resolved here.
        return this.path.Equals(a.path);
    }

    public override BinaryStream OpenStream()
    {
        // Opens the file for sequential reading with a 64 KiB buffer.
        return PathExtensions.OpenStream(this.path, FileFlags.Sequential, 65536);
    }

    public override void Validate(ErrorCollector errors)
    {
        bool b;
        try
        {
            // A directory passes the check, like in the schema's Apply; only a path that is
            // neither file nor directory is reported.
            b = !PathExtensions.IsDirectory(this.path) && !PathExtensions.IsFile(this.path);
        }
        catch (ArchiveIoException x)
        {
            errors.Report("path", ConfigMessageFactory.Failure(x.Message, ConfigMessageKind.Error), null);
            return;
        }

        if (b)
        {
            errors.Report("path", ConfigMessageFactory.FileNotFound(this.path, ConfigMessageKind.Error), null);
        }
    }

    internal FileSource(FilePath a)
    {
        this.path = a;
    }
}
