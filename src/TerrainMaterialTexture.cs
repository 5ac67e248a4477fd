/// <summary>
/// Holds one terrain texture pair and its tiling values, raising dirty bits 1 (albedo), 4 (normal),
/// 8 (scale) and 32 (size) only when a value changes; TerrainMaterial reads these bits to decide
/// what to rebind or rewrite. SetTexture resolves both maps through a resource set and derives
/// tiling from a definition, or clears every value when the definition is null.
/// </summary>
internal sealed class TerrainMaterialTexture : GraphicsObject2
{
	private IGridSlice albedoMap;

	private IGridSlice normalMap;

	private float tileScale;

	private float tileSize;

	public IGridSlice AlbedoMap
	{
		get
		{
			return albedoMap;
		}
		set
		{
			if (albedoMap != value)
			{
				albedoMap = value;
				SetFlag(1L);
			}
		}
	}

	public IGridSlice NormalMap
	{
		get
		{
			return normalMap;
		}
		set
		{
			if (normalMap != value)
			{
				normalMap = value;
				SetFlag(4L);
			}
		}
	}

	public float TileScale
	{
		get
		{
			return tileScale;
		}
		set
		{
			if (tileScale != value)
			{
				tileScale = value;
				SetFlag(8L);
			}
		}
	}

	public float TileSize
	{
		get
		{
			return tileSize;
		}
		set
		{
			if (tileSize != value)
			{
				tileSize = value;
				SetFlag(32L);
			}
		}
	}

	public TerrainMaterialTexture()
		: base("TerrainMaterialTexture")
	{
	}

	public override void Release()
	{
		AlbedoMap = null;
		NormalMap = null;
	}

	public void SetTexture(ExportEntry entry, TextureReference definition, Vector2f scale, IResourceSet resources, float factor)
	{
		if (definition == null)
		{
			AlbedoMap = null;
			NormalMap = null;
			TileSize = 0f;
			TileScale = 0f;
		}
		else
		{
			AlbedoMap = (IGridSlice)resources.GetOrCreate(definition.AlbedoKey, entry.DefaultKey);
			NormalMap = (IGridSlice)resources.GetOrCreate(definition.NormalKey, TextureSource.TintHigh);
			// TileSize is stored as a reciprocal: definition size 4, scale.X 2 and factor 0.5 give
			// 1 / 4 = 0.25.
			TileSize = 1f / (definition.TileSize * scale.X * factor);
			TileScale = definition.TileScale * scale.Y * factor;
		}
	}
}
