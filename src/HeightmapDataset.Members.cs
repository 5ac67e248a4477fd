/// <summary>The store members that the dataset file declares under other names.</summary>
internal sealed partial class HeightmapDataset
{
    FilePath ErrorContext.ajng => Path;

    /// <summary>True while no block, state or georeference change waits to be saved.</summary>
    public bool IsIdle => !FileStore.IsModified && !managementDirty && !georeferenceDirty;
}
