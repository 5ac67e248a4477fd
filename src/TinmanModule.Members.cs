internal abstract partial class TinmanModule
{
    /// <summary>
    /// Name, version and build date of the module.
    /// </summary>
    public abstract ModuleVersion ModuleInfo { get; }
}
