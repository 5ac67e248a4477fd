using System;

internal abstract partial class PyramidLayerBase
{
    DatasetId IDictionaryStore.Document => Address;

    INameLookup IDictionaryStore.Registry => Metadata;

    FilePath ErrorContext.ajng => Path;

    /// <summary>Any flush request writes the pending tiles, geo-reference and metadata.</summary>
    public override void Flush(DrawFlags flags)
    {
        if (flags != DrawFlags.None)
        {
            Flush();
        }
    }

    /// <summary>A stored pyramid can be written while it is open.</summary>
    public override bool IsVisible => State == DisposeState.Active;

    /// <summary>No tiles were written since the last flush.</summary>
    public bool IsIdle => pendingRevision <= revision;

    /// <summary>Merges the metadata into the dataset's (see Register).</summary>
    public void UpdateMetadata(INameLookup lookup) => Register(lookup);
}
