internal abstract partial class SamplerBase : IGridState
{
	/// <summary>
	/// Dirty flags that the setters raise only when the texture or the state actually changes.
	/// </summary>
	private bool textureChanged;

	private bool stateChanged;

	private IGridBuffer texture;

	private int mipLevel;

	private LayoutMode filter;

	public abstract bool CanSetTexture { get; }

	public abstract bool CanSetLevel { get; }

	public abstract bool CanSetWrap { get; }

	public abstract bool CanSetFilter { get; }

	public abstract bool CanSetBorder { get; }

	public abstract void Apply(int unit, int slot);

	public abstract void ApplyRange(int unit, int slot, int level = 0);

	public abstract void Revert(int unit, int slot);

	public IGridBuffer Texture
	{
		get
		{
			return texture;
		}
		set
		{
			if (!CanSetTexture)
			{
				// When its capability flag is false, a gated setter silently ignores the value.
				return;
			}
			if (ReferenceEquals(value, texture))
			{
				return;
			}
			// Moves one binding from the old texture to the new one, so a texture's bind count
			// follows this sampler's use of it.
			RenderingUtil.SwapReferences((IGridCell)texture, (IGridCell)value);
			texture = value;
			textureChanged = true;
		}
	}

	public int MipLevel
	{
		get
		{
			return mipLevel;
		}
		set
		{
			if (!CanSetLevel)
			{
				return;
			}
			// Levels are kept within 0..32, so 40 becomes 32, and a result equal to the current
			// level raises no flag.
			value = MathUtil.Clamp(value, 0, 32);
			if (mipLevel == value)
			{
				return;
			}
			mipLevel = value;
			stateChanged = true;
		}
	}

	public LayoutMode Filter
	{
		get
		{
			return filter;
		}
		set
		{
			if (filter == value)
			{
				return;
			}
			filter = value;
			stateChanged = true;
		}
	}

	public virtual void Reset()
	{
		// Goes through the setters so bindings are released and flags raised; if CanSetTexture is
		// false, the texture stays.
		Texture = null;
		MipLevel = 0;
		Filter = LayoutMode.Points;
	}

	protected SamplerBase()
	{
		filter = LayoutMode.Points;
		stateChanged = true;
	}
}
