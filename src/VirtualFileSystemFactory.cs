/// <summary>
/// Turns a configuration value of the filesystem class type into a VirtualFileSystem by reading its
/// root name and its list of mappings. Values of any other type go to the base implementation.
/// </summary>
internal sealed class VirtualFileSystemFactory : ConfiguratorObject<VirtualFileSystem>
{
    internal readonly ClassType SchemaDescriptor;
    public override ConfigType Schema => SchemaDescriptor;
    protected override VirtualFileSystem Deserialize( ConfigValue value)
    {
        if (value.ValueType == SchemaDescriptor)
        {
            string root = value.GetString("root", false);
            IIndexedList<VirtualPathMapping> paths = VirtualPathMapping.Factory.BindList( value.GetChild("paths", false));
            return new VirtualFileSystem(root, paths);
        }
        return base.Deserialize( value);
    }

    [Constructor]
    public VirtualFileSystemFactory()
    {
        // The schema has a root string and a paths child typed by the mapping factory's name.
        // These match the keys that Deserialize reads and that VirtualFileSystem.ToConfig writes.
        SchemaDescriptor = ClassType.NewBuilder("Tinman.Filesystem", DiagnosticsModule.Instance).ChildAdd( this).ChildAdd("root", ConfigType.String, null).ChildAdd( "paths", VirtualPathMapping.Factory.Name.GetValue(), null).Done();
    }

    internal readonly static SingletonBase<VirtualFileSystemFactory> FactoryProvider = new DefaultSingleton<VirtualFileSystemFactory>();
    public readonly static LogChannel ConfigLogger = LogFactory.GetChannel("Tinman.Core.IO.Files.VirtualFileSystem_Config");
}
