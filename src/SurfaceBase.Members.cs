using System;

internal abstract partial class SurfaceBase
{
	protected SurfaceBase(SurfaceFlags usage, long byteSize, Size2 format)
	{
		this.usage = usage;
		this.byteSize = byteSize;
		this.format = format;
	}

	public SurfaceFlags Flags
	{
		get { return usage; }
	}

	public bool HasColor
	{
		get { return ( usage & ( SurfaceFlags.ColorTarget | SurfaceFlags.RenderTarget ) ) != 0; }
	}

	public bool HasDepth
	{
		get { return ( usage & ( SurfaceFlags.DepthTarget | SurfaceFlags.DepthFormat ) ) != 0; }
	}

	public bool HasStencil
	{
		get { return IsDepthStencil; }
	}

	/// <summary>A surface that shaders may also sample is shared between passes.</summary>
	public bool IsShared
	{
		get { return IsShaderVisible; }
	}

	public Size2 Size
	{
		get { return format; }
	}

	public IGridSlice Slice
	{
		get { return Device; }
	}
}
