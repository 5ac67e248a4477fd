/// <summary>Operations that write an image: imported into a file, or projected into a layer.</summary>
internal static class ImageNodeExtensions
{
    /// <summary>Imports the image into the file <paramref name="output"/> (named after the source when null).</summary>
    public static Drawing Import(this IUnitValue image, FilePath output) => new ImageImportOperation(image, output);

    /// <summary>Projects the image into the layer <paramref name="output"/>.</summary>
    public static IRenderOptions Project(this IUnitValue image, [Borrowed] ILayerCanvas output) => new ImageProjectOperation(image, output);
}
