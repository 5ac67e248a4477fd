using System;


/// <summary>
///   Base class for all implementations of render targets and swap chains.
/// </summary>
internal abstract partial class SurfaceBase : ResourceBase, IContainerNode, ISurfaceResource, Disposable, IDisposableResource, IDisposable, IGridCell, IAcquirable<IGridCell>, IBufferView
{
	public SurfaceFlags Usage2
	{
		get { return usage; }
	} // Usage2


	/// <summary>
	/// This is true when any bit of the mask is set in usage, not only when all of them are.
	/// </summary>
	public bool IsShaderVisible { get { return ( usage & SurfaceFlags.ShaderVisibleMask ) != 0; } }


	public bool IsDepthStencil { get { return ( usage & SurfaceFlags.DepthStencilMask ) != 0; } }


	public bool IsCpuReadable { get { return ( usage & SurfaceFlags.CpuReadable ) != 0; } }


	public bool IsMultisampled { get { return ( usage & SurfaceFlags.Multisampled ) != 0; } }


	public bool IsStaged { get { return ( usage & SurfaceFlags.Staged ) != 0; } }


	/// <summary>
	///   Gets the approximate consumed size of device memory in bytes.
	/// </summary>
	public sealed override long ByteSize
	{
		// The value is fixed at construction and does not follow later changes to the surface.
		get { return byteSize; }
	}


	public Size2 Format
	{
		get { return format; }
	} // Format


	/// <inheritdoc/>
	protected sealed override string DebugName
	{
		get
		{
			// The name depends only on whether the instance implements IRefreshableNode, so a swap
			// chain must implement it to be reported as one.
			if( !( this is IRefreshableNode ) )
				return "RenderTarget";

			return "SwapChain";
		}
	} // DebugName


	private readonly SurfaceFlags usage;
	private readonly long byteSize;
	private readonly Size2 format;


	public abstract void Present();


	/// <inheritdoc/>
	public sealed override ValueKind Usage
	{
		get { return ValueKind.Resource; }
	} // Usage


	public abstract nint SampleCount { get; }


	public abstract IGridSlice Device { get; }
}
