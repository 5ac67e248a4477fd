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
}
