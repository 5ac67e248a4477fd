using System;

/// <summary>
/// A pyramid view that hands each rendered tile to a callback together with a caller's state
/// (ProcessingTileSource; see PyramidExtensions.CreateView).
/// </summary>
internal interface IProcessingView : ITaggedSurface
{
}
