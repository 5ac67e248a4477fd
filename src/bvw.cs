using System;

/// <summary>The pyramid config binders under the names the dataset code uses.</summary>
internal static class bvw
{
    /// <summary>The binder of pixel-format flags (PyramidOptions.Flags).</summary>
    public static IBinder<Fit> alsq => PyramidOptions.Flags;
}
