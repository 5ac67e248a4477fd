/// <summary>Creates the operations that export models.</summary>
internal static class ModelExports
{
    /// <summary>An operation that writes the model to path in the CMH format.</summary>
    public static Drawing Create(IDisposableSession model, FilePath path)
    {
        return new ModelExporter(model, path);
    }
}
