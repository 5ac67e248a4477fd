using System;

/// <summary>The image binders under the names the heightmap files use.</summary>
internal static partial class ErrorFactory
{
    /// <summary>Coverage: "area" or "point".</summary>
    public static IBinder<Visibility> VisibilityType => CoverageType;

    public static IBinder<Visibility> Configurator => CoverageType;

    public static IBinder<Visibility> Coverage => CoverageType;

    public static IBinder<Visibility> Descriptor => CoverageType;

    /// <summary>The pixel format of a copy's target.</summary>
    public static IBinder<RenderFlags2> RenderFlagsType => FormatType;

    public static IBinder<RenderFlags2> Formats => FormatType;
}
