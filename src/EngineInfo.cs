/// <summary>
/// Fixed module name and version 1.0 exposed through one static instance; the private constructor
/// blocks any other.
/// </summary>
internal sealed class EngineInfo : ModuleVersion {
    public override string BuildDate => "2024/04/08";
    public override string ModuleName => "Tinman.Engine";
    public override int VersionMajor => 1;
    public override int VersionMinor => 0;

    private EngineInfo() : base() { }

    public static readonly ModuleVersion Instance = new EngineInfo();
}
