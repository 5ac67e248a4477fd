/*
 * Ties a virtual location, Mapped, to a real location, Path, with a usage of Read, Write or
 * Create. MapPath turns a virtual path into a real one, and ReverseMapPath turns a real one back.
 * Both go through Translate, which keeps the part of the path below the matched prefix. The
 * mapping can also write itself out as configuration and report a missing real location.
 */
using System;

internal sealed class VirtualPathMapping : IDescribable, IFactory, IEquatable<VirtualPathMapping> {
    public readonly FilePath Path;
    public readonly FilePath Mapped;
    public readonly VirtualPathUsage Usage;
    public static IBinder<VirtualPathMapping> Factory => VirtualPathMappingFactory.MappingFactoryProvider.GetInstance();
    public static IBinder<VirtualPathUsage> UsageFactory => UsageFactoryInstance.GetInstance();
    public ConfigValue ToConfig() => Factory.Name.CreateValue().NewInstance().SetPath("path", Path).SetPath("mapped", Mapped).SetChild("usage", UsageFactory.ToValue( Usage)).Resolve(this);
    public VirtualPathMapping( FilePath path, FilePath mapped = null, VirtualPathUsage usage = VirtualPathUsage.Read) {
        Path = path.Normalized;
        // Mapped is stored without a volume, so MapPath matches only the path part once it has
        // checked the volume. No mapped path means the root.
        Mapped = mapped == null ? FilePath.Root : mapped.Normalize().WithoutVolume();
        Usage = usage;
    }

    public bool Equals(VirtualPathMapping other) {
        if (other == this) {
            return true;
        }
        if (other == null) {
            return false;
        }
        return (Mapped.Equals( other.Mapped) && Path.Equals( other.Path)) && Usage == other.Usage;
    }

    public FilePath MapPath(FilePath path, string volume = null) {
        // A path whose volume differs from the given one gives null.
        if (!StringUtil.AreEqual( volume, path.Volume)) {
            return null;
        }
        return Translate( path.WithoutVolume(), Mapped, Path);
    }

    public FilePath ReverseMapPath(FilePath path, string volume = null) {
        // The real path gets no volume check here; the result is given the volume passed in.
        FilePath result = Translate( path, Path, Mapped);
        if (result == null) {
            return null;
        }
        return result.WithVolume( volume);
    }

    public override string ToString() {
        // Usage is written as its numeric value.
        return TextBuilder.CreateFormatter("# | # | #").Start( Mapped).Next( Path).Finish( (long) Usage, NumberStyle.Default);
    }

    /// <summary>
    /// Reports an error when a Read or Write mapping has no file or folder at Path, or when checking
    /// throws.
    /// </summary>
    public void ReportProblems( ErrorCollector errors) {
        bool missing;
        try {
            // Create mappings are never reported missing, since VirtualFileSystem creates their
            // folders when it is built.
            missing = Usage != VirtualPathUsage.Create && !PathExtensions.IsFile( Path) && !PathExtensions.IsDirectory( Path);
        } catch (ArchiveIoException ex) {
            errors.Report( "FileSystem", ConfigMessageFactory.Create( ex.Message, ConfigMessageKind.Error), null);
            return;
        }
        if (missing) {
            errors.Report( "FileSystem", ConfigMessageFactory.FileNotFound( Path, ConfigMessageKind.Error), null);
        }
    }

    private static IBinder<VirtualPathUsage> CreateUsageFactory() {
        IBuilder<VirtualPathUsage> builder = EnumFactory<VirtualPathUsage>.Create( "Tinman.Filesystem.Usage", DiagnosticsModule.Instance, null, null, false);
        // Read is registered as the default usage name.
        builder.RegisterDefault("Read", VirtualPathUsage.Read, null);
        builder.Register("Write", VirtualPathUsage.Write, null);
        builder.Register("Create", VirtualPathUsage.Create, null);
        return builder.WithOptions(false, false);
    }

    private static FilePath Translate( FilePath path, FilePath from, FilePath to) {
        // For example, with from "/data" and to "/store", "/data" itself gives "/store" and
        // "/data/x/y.txt" gives "/store/x/y.txt". A path outside "/data" gives null.
        if (from.Equals( path)) {
            return to;
        }
        FilePath relative;
        if ((relative = path.MakeRelative(from, null, true)) == null) {
            return null;
        }
        return to.Combine( relative);
    }

    private readonly static SingletonBase<IBinder<VirtualPathUsage>> UsageFactoryInstance = new FactorySingleton<IBinder<VirtualPathUsage>>(new FactoryMethod<IBinder<VirtualPathUsage>>(CreateUsageFactory));
}
