/// <summary>
/// Builds a VirtualPathMapping from a configuration value of the mapping class type by reading
/// path, mapped and usage. Other types fall to the base implementation.
/// </summary>
internal sealed class VirtualPathMappingFactory : ConfiguratorObject<VirtualPathMapping> {
    private readonly ClassType schemaDescriptor;
    public override ConfigType Schema => schemaDescriptor;
    protected override VirtualPathMapping Deserialize( ConfigValue value) {
        if (value.ValueType == schemaDescriptor) {
            FilePath path = value.GetChild( "path", false).AsPath;
            FilePath mapped = value.GetChild( "mapped", false).AsPath;
            VirtualPathUsage usage = VirtualPathMapping.UsageFactory.BindMember( value, "usage");
            return new VirtualPathMapping(path, mapped, usage);
        }
        return base.Deserialize( value);
    }

    [Constructor]
    public VirtualPathMappingFactory() {
        // path and mapped carry a "# != null" check. mapped defaults to the root path "\" and
        // usage defaults to Read, so a minimal entry needs only path.
        schemaDescriptor = ClassType.NewBuilder("Tinman.Filesystem.Mapping", DiagnosticsModule.Instance).ChildAdd( this).ChildAdd( "path", ConfigType.Path, "# != null").ChildAdd( "mapped", ConfigType.Path, ConfigValue.NewPath( FilePath.Parse("\\")), "# != null").ChildAdd( "usage", VirtualPathMapping.UsageFactory, VirtualPathMapping.UsageFactory.ToValue(VirtualPathUsage.Read), null).Done();
    }

    internal readonly static SingletonBase<VirtualPathMappingFactory> MappingFactoryProvider = new DefaultSingleton<VirtualPathMappingFactory>();
}
