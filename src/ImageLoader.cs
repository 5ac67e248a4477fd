/// <summary>Loads images from files and binds the image values of configurations.</summary>
internal static class ImageLoader
{
    /// <summary>Configuration binder of images.</summary>
    public static IBinder<IUnitValue> Configurator => ImageValue.Registry;

    /// <summary>
    /// The image stored in the file, read with the given format (null: chosen from the data);
    /// <paramref name="absolute"/> makes the path absolute first.
    /// </summary>
    public static IUnitValue Load(FilePath path, ImageDefaults format, bool absolute)
    {
        return ImageSource.FromFile(DataSource.FromPath(path, absolute), format);
    }
}
