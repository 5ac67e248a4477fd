/// <summary>A texture prepared off the render thread (its texels read), which creates the device resource and is then disposed.</summary>
internal interface ResolvedTexture : System.IDisposable
{
    /// <summary>Creates the texture on the device of the context.</summary>
    IGridCell Create(RenderContext context);
}
