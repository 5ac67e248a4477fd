/// <summary>Reading the package's bundled resource files.</summary>
internal static class ResourcePackageExtensions
{
    /// <summary>The image stored in the package's resource file at <paramref name="path"/>.</summary>
    public static IUnitValue Open(this ResourcePackage package, string path)
    {
        return ImageLoader.Load(package.GetResourcePath(path), null, true);
    }
}
