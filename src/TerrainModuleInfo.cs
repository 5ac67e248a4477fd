/// <summary>
/// Singleton describing this module to ModuleVersion with fixed name, version 1.0 and build date
/// strings; the private constructor leaves Instance as the only object.
/// </summary>
internal sealed class TerrainModuleInfo : ModuleVersion
{
    public static readonly ModuleVersion Instance = new TerrainModuleInfo();

    public override string BuildDate
    {
        get { return "2024/04/08"; }
    }

    public override string ModuleName
    {
        get { return "Tinman.Terrain"; }
    }

    public override int VersionMajor
    {
        get { return 1; }
    }

    public override int VersionMinor
    {
        get { return 0; }
    }

    private TerrainModuleInfo()
    {
    }
}
