using System;

/// <summary>The coverage binder ("area" / "point") under the names the heightmap files use.</summary>
internal static partial class ErrorFactory
{
    public static IBinder<Visibility> VisibilityType => CoverageType;

    public static IBinder<Visibility> Configurator => CoverageType;

    public static IBinder<Visibility> Coverage => CoverageType;

    public static IBinder<Visibility> Descriptor => CoverageType;
}
