/// <summary>The names the resource cache and the buffer arrays call on a device's texture factory.</summary>
internal partial interface IGridFactory
{
    Size2 GetTileSize(int width, int height) => GetSize(width, height);

    /// <summary>An array texture of <paramref name="layers"/> layers of one size, format and level count; <paramref name="linear"/> as SampleLevel.Flag.</summary>
    IGridSlice AllocateArray(int width, int height, PixelFormat format, int levels, bool linear, int layers);

    /// <summary>A 1x1 white texture: the plain fill drawn when no texture is bound.</summary>
    IGridSlice ToDataStream() => BufferFactoryExtensions.Allocate(this, -1L, true);
}
