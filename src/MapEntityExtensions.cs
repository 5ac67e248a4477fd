/// <summary>
/// Throws, tagged with the given source, when a render layer is not visible.
/// </summary>
static class MapEntityExtensions
{
    public static void EnsureCanUpdate(this IRenderLayer entity, string source)
    {
        if (!entity.IsVisible)
        {
            throw ArchiveIoException.ForFileError(source, "!IMapEntity.CanUpdate");
        }
    }
}
