/// <summary>The store members that the dataset file declares under other names.</summary>
internal sealed partial class HeightmapDataset
{
    FilePath ErrorContext.ajng => Path;

    /// <summary>True while no block, state or georeference change waits to be saved.</summary>
    public bool IsIdle => !FileStore.IsModified && !managementDirty && !georeferenceDirty;

    /// <summary>An open dataset can be updated, and shared for writing, while its file is writable.</summary>
    public override bool IsVisible => State == DisposeState.Active && file.CanWrite;
}
