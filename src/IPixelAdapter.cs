using System;

/// <summary>
/// A texture pyramid: the tiles of a pixel pyramid encoded as textures (SampleLevel) of one pixel
/// format, read in configuration as "Tinman.Pyramid.Texture".
/// </summary>
internal interface IPixelAdapter : IRenderSurface<SampleLevel>, IRenderTarget, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory
{
    /// <summary>The texture format of the tiles.</summary>
    PixelFormat Format { get; }

    /// <summary>The most mip levels a tile texture can have in that format.</summary>
    int MipLevels { get; }

    /// <summary>The tiles as a pixel pyramid again, an acquired reference the caller must dispose.</summary>
    PyramidSourceData Decode();
}
