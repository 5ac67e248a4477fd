/// <summary>
/// Two concrete implementations of the abstract version class. One returns whatever its four
/// readonly fields hold. The other returns fixed constants for version 1.0 and exposes its one
/// shared object through Instance, because its constructor is private. Both inherit ordering,
/// equality and text formatting from the base class.
/// </summary>
sealed class ModuleVersionData : ModuleVersion {
    readonly string buildDate;
    readonly string moduleName;
    readonly int versionMajor;
    readonly int versionMinor;

    public override string BuildDate
    {
        get
        {
            return buildDate;
        }
    }


    public override string ModuleName
    {
        get
        {
            return moduleName;
        }
    }

    public override int VersionMajor
    {
        get
        {
            return versionMajor;
        }
    }

    public override int VersionMinor
    {
        get
        {
            return versionMinor;
        }
    }
}

sealed class CoreModuleVersion : ModuleVersion {

    public override string BuildDate
    {
        get
        {
            return "2024/04/08";
        }
    }

    public override string ModuleName
    {
        get
        {
            return "Tinman.Core";
        }
    }

    public override int VersionMajor
    {
        get
        {
            return 1;
        }
    }

    public override int VersionMinor
    {
        get
        {
            return 0;
        }
    }

    CoreModuleVersion() {}

    public static readonly ModuleVersion Instance = new CoreModuleVersion();
}
