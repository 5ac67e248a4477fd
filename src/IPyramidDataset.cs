using System;

/// <summary>
/// A pyramid whose tiles are stored in a dataset (a file or memory), kept open in the shared
/// dataset cache.
/// </summary>
internal interface IPyramidDataset : PyramidSourceData, IDictionaryStore
{
}
