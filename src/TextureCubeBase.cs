/*
 * Abstract base for cube textures that holds a pixel format, edge size, layer count and mip flag;
 * subclasses supply CopyFace and Samples. ByteSize is computed on each read from the edge size
 * squared, the format's bits per pixel and block size, the layer count and the 6 faces.
 */
using System;


internal abstract partial class TextureCubeBase : ResourceBase, IRasterNode, IGridRange, ISurfaceResource, Disposable, IDisposableResource, IDisposable, IGridCell, IAcquirable<IGridCell>, IBufferView
{
	/// <inheritdoc/>
	public sealed override ValueKind Usage
	{
		get { return ValueKind.Resource; }
	} // Usage


	/// <inheritdoc/>
	public abstract void CopyFace( SampleLevel level, Orientation face, int x = 0, int y = 0 );


	public abstract nint Samples { get; }


	public PixelFormat Texture
	{
		get { return texture; }
	} // Texture


	public bool HasMips
	{
		get { return hasMips; }
	} // HasMips


	/// <inheritdoc/>
	public sealed override long ByteSize
	{
		get { return RenderingUtil.ComputeBlockCount( size, size, texture.BitsPerPixel, texture.BlockSize, layers, 6 ); }
	} // ByteSize


	public int Size
	{
		get { return size; }
	} // Size


	public int Layers
	{
		get { return layers; }
	} // Layers


	/// <inheritdoc/>
	protected sealed override string DebugName
	{
		get { return "TextureCube"; }
	} // DebugName


	protected override void ReleaseResources()
	{
		texture = null;

		base.ReleaseResources();
	} // ReleaseResources()


	protected PixelFormat texture;

	protected readonly int size;
	protected readonly int layers;

	private readonly bool hasMips;
}
