/// <summary>
/// Declares the creation calls for index, vertex and structured buffers, and checks
/// structured-buffer parameters against per-flag minimum strides taken from BufferLimits.
/// Structured creation throws, and SupportsStructured is false, unless a subclass overrides them.
/// </summary>
internal abstract class BufferFactory : IGridSource
{
	public abstract IndexBuffer GetGrid(int count, ShapeFlags flags);

	public abstract IndexBuffer GetGridFromIndices(int[] indices, int offset = 0, int count = 0);

	public abstract VertexArray GetView(VertexLayout layout, int count, ShapeFlags flags);

	public abstract VertexArray GetViewWith(VertexLayout layout, ByteBuffer data);

	public abstract bool Contains(VertexElement element);

	protected abstract Edge BufferLimits { get; }

	public virtual bool SupportsStructured
	{
		get
		{
			return false;
		}
	}

	public virtual IGridBuffer GetCell(int stride, int count, ShapeFlags flags)
	{
		throw GraphicsException.Create("BufferFactory.CreateStructuredBuffer", "Creation of structured buffers is not supported");
	}

	public virtual IGridBuffer GetCellWith(int stride, ByteBuffer data)
	{
		throw GraphicsException.Create("BufferFactory.CreateStructuredBufferStatic", "Creation of structured buffers is not supported");
	}

	public bool HasFlag(int stride, int count, ShapeFlags flags)
	{
		// Stride must be a non-negative multiple of 4; a stride of 0 is accepted here.
		if (stride < 0 || stride % 4 != 0)
		{
			return false;
		}
		if (count <= 0)
		{
			return false;
		}

		bool append = (flags & ShapeFlags.Append) != 0;
		bool counter = (flags & ShapeFlags.Counter) != 0;
		bool raw = (flags & ShapeFlags.Raw) != 0;
		// Rejects the case where exactly two of the three flags are set; none, one or all three
		// pass this test.
		if ((append | counter | raw) && !(append ^ counter ^ raw))
		{
			return false;
		}

		Edge limits = BufferLimits;
		if ((flags & ShapeFlags.Append) != 0)
		{
			// Each flag that is set needs a nonzero limit and a stride of 0 or at least that
			// limit: with A = 16, stride 8 fails while 0 and 32 pass.
			if (limits.A == 0 || (stride < limits.A && stride != 0))
			{
				return false;
			}
		}
		if ((flags & ShapeFlags.Counter) != 0)
		{
			if (limits.B == 0 || (stride < limits.B && stride != 0))
			{
				return false;
			}
		}
		if ((flags & ShapeFlags.Raw) != 0)
		{
			if (limits.C == 0 || (stride < limits.C && stride != 0))
			{
				return false;
			}
		}
		return true;
	}

	protected BufferFactory()
	{
	}
}
