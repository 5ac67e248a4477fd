/// <summary>
/// Derives per-level sizes, bounds and georeferences from a target's Width (the size of its last
/// level) and Height (the number of levels). A negative level counts back from the end, so -1 is
/// the last level, and the result is then clamped to valid levels. Tiles exist only on the Top face
/// unless the layer shape is On, and level L has 2^L tiles per side.
/// </summary>
internal static class PyramidInfoExtensions {
    public static RasterGridPosition GetTileBounds(this IRenderTarget target, int level = -1) {
        if (level < 0) {
            level += target.Height;
        }
        int size = GetLevelWidth(target, MathUtil.Clamp(level, 0, target.Height - 1));
        return RasterGridPosition.CreateShaped(target.Layer.Shape, size, size, Visibility.Visible);
    }
    public static Raster GetLevelGeoref(this IRenderTarget target, int level = -1) {
        Raster georef;
        if ((georef = target.Source) == null) {
            return null;
        }
        if (level < 0) {
            level += target.Height;
        }
        level = MathUtil.Clamp(level, 0, target.Height - 1);
        int size = GetLevelWidth(target, level);
        // Example: a level width of 1024 scales the georeference by 2^30 / 1024 = 2^20.
        double scale = 1.073741824e+09 / size;
        return georef.ScaleUniform(scale).WithResolution(size);
    }
    public static int GetLevelWidth(this IRenderTarget target, int level = -1) {
        if (level < 0) {
            level += target.Height;
        }
        // Example: Width 4096, Height 5, level 2 shifts by 2, giving 1024. Levels past the last
        // one keep the full width.
        return target.Width >> MathUtil.Max(0, target.Height - 1 - level);
    }
    public static bool HasTile(this IRenderTarget target, PatchKey key) {
        return IsTileAvailable(target, key.Face, key.Level, key.X, key.Y);
    }
    public static bool IsTileAvailable(this IRenderTarget target, Orientation face, int level, int x, int y) {
        if (face == Orientation.Top || target.Layer.Shape == SwitchState.On) {
            if (level >= 0 && level < target.Height && x >= 0 && y >= 0) {
                return MathUtil.Max(x, y) < 1 << level;
            }
        }
        return false;
    }
}
