using System;

/// <summary>The config binders of pyramid pixel-format flags and HTTP tile request modes.</summary>
internal static class PyramidOptions
{
    public static IBinder<Fit> Flags => flags.Value;

    public static IBinder<Priority2> Modes => modes.Value;

    static readonly Lazy<IBinder<Fit>> flags = new Lazy<IBinder<Fit>>(() =>
    {
        IBuilder<Fit> builder = EnumFactory<Fit>.Create("Tinman.Pyramid.Flags", TerrainCacheConfig.Instance, null, null, true);
        builder.AddDefault("None", Fit.None);
        builder.Add("Alpha", Fit.Alpha);
        builder.Add("Opaque", Fit.Opaque);
        builder.Add("Transparent", Fit.Transparent);
        builder.Add("EagerValidate", Fit.EagerValidate);
        builder.Add("KeepData", Fit.KeepData);
        return builder.Build(false, false);
    });

    static readonly Lazy<IBinder<Priority2>> modes = new Lazy<IBinder<Priority2>>(() =>
    {
        IBuilder<Priority2> builder = EnumFactory<Priority2>.Create("Tinman.Pyramid.Url.Mode", TerrainCacheConfig.Instance);
        builder.AddDefault("Tiled", Priority2.Tiled);
        builder.Add("TiledFromLevelOne", Priority2.TiledFromLevelOne);
        builder.Add("BoundingBox", Priority2.BoundingBox);
        return builder.Build(false, false);
    });
}
