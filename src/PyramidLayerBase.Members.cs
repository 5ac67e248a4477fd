using System;

internal abstract partial class PyramidLayerBase
{
    DatasetId IDictionaryStore.Document => Address;

    INameLookup IDictionaryStore.Registry => Metadata;

    FilePath ErrorContext.ajng => Path;
}
