/// <summary>
/// Turns colors into weighted materials and back, using up to 256 MaterialKey entries indexed by
/// material id. SetKey fills the table and keeps activeKeys, the non-zero-distance entries in id
/// order, which ReducePalette scores. ToConfig writes the keys only when the palette is not the
/// untouched default.
/// </summary>
internal sealed class MaterialPalette : IFactory
{
	public static IBinder<MaterialPalette> Descriptor								=> MaterialPaletteSerializer.Instance.GetInstance();

	/// <summary>
	/// Indexed by Material, so SetKey needs an id from 0 to 255.
	/// </summary>
	private readonly MaterialKey[]		keys							= new MaterialKey[256];
	private readonly long		defaultColor;
	private bool				isDefault;
	private readonly ArrayList<MaterialKey>	activeKeys							= new ArrayList<MaterialKey>(12);
	
	public	ConfigValue					ToConfig()
	{
		var config	= MaterialPaletteSerializer.Instance.GetInstance().schema.NewValue().NewInstance().Resolve(this);
		if (!isDefault)
		{
			config.SetChild("default", MaterialMath.Materials.ToValue(defaultColor));
			var keyList	= config.GetChild("keys", false);
			keyList.NewInstance();
			for (var i = 0; i < activeKeys.Count; i++)
				keyList.Elements.AddEntry().CopyFrom(MaterialKey.Descriptor.Write(activeKeys.GetAt(i)));
		}
		return config;
	}
	[Factory]
	public static MaterialPalette	CreateDefault()
	{
		var palette	= new MaterialPalette();
		for (var i = 0; i < 256; i++)
			palette.SetKey(new MaterialKey(i, PackedColor.FromPaletteIndex(i), 0, 1, 1));
		palette.isDefault	= true;
		return palette;
	}

	 
	public						MaterialPalette(long color = 0)
	{
		defaultColor	= color;
	}

	public MaterialPalette					SetKey(MaterialKey key)
	{
		keys[key.Material] = key;
		isDefault = false;
		// activeKeys is rebuilt from the whole table in id order, but only when the new key has
		// non-zero distance.
		if (!key.IsZeroDistance)
		{
			activeKeys.Clear();
			foreach (var v in keys)
				if (!v.IsZeroDistance)
					activeKeys.Add(v);
		}
		return this;
	}

	/// <summary>
	/// Each of the four bytes of value is a weight out of 255 for the material in the same channel;
	/// zero weights are skipped.
	/// </summary>
	public long					MixColor(long value)
	{
		long n			= 0;
		for (int x = 0; x < 4; x++)
		{
			double z;
			if ((z = MaterialMath.GetByte(value, x) / 255d) != 0)
			{
				var key	= keys[MaterialMath.GetChannel(value, x)];
				n		= PackedColor.AddChannels(n, PackedColor.Scale(key.Color, z));
			}
		}
		return n;
	}
	/// <summary>
	/// Sums ComputeCost per material, keeps the four highest totals (ties go to the later
	/// material), takes an eighth of their sum from each, and scales them to weights that add up to
	/// 255. Costs 600 and 200 become 500 and 100, then 213 and 42.
	/// </summary>
	public long					ReducePalette(long value)
	{
		var length						= activeKeys.Count;
		var kt							= activeKeys.Items;
		var prev						= -1;
		int K							= -1;
		int V							= -1;
		int C							= -1;
		int U							= -1;
		var w							= 0;
 		var Kt							= 0;
		var Vt							= 0;
		var Ct							= 0;
		var Ut							= 0;
		for (int n = 0; n <= length; n++)
		{
			MaterialKey l;
			// The sentinel's material -1 differs from any real id, so it flushes the last
			// material's total.
			if (n == length)
				l						= MaterialKey.Sentinel;
			else if ((l = kt[n]).IsZeroDistance)
				continue;
			if (l.Material != prev)
			{
				if (w > 0)
				{
					if (w >= Kt)
					{
						U				= C;
						Ut				= Ct;
						C				= V;
						Ct				= Vt;
						V				= K;
						Vt				= Kt;
						K				= prev;
						Kt				= w;
					}
					else if (w >= Vt)
					{
						U				= C;
						Ut				= Ct;
						C				= V;
						Ct				= Vt;
						V				= prev;
						Vt				= w;
					}
					else if (w >= Ct)
					{
						U				= C;
						Ut				= Ct;
						C				= prev;
						Ct				= w;
					}
					else if (w >= Ut)
					{
						U				= prev;
						Ut				= w;
					}
				}
				prev					= l.Material;
				w						= 0;
			}
			w							+= l.ComputeCost(value);
		}
		w								= Kt + Vt + Ct + Ut;
		// No material scored at all, so the default color is returned.
		if (w == 0)
			return defaultColor;
		Kt								= MathUtil.Max(0, Kt - (w >> 3));
		Vt								= MathUtil.Max(0, Vt - (w >> 3));
		Ct								= MathUtil.Max(0, Ct - (w >> 3));
		Ut								= MathUtil.Max(0, Ut - (w >> 3));
		w								= Kt + Vt + Ct + Ut;
		Kt								= (int)((255L * Kt + w - 1) / w);
		Vt								= MathUtil.Min((int)((255L * Vt + w - 1) / w), 255 - Kt);
		Ct								= MathUtil.Min((int)((255L * Ct + w - 1) / w), 255 - Kt - Vt);
		Ut								= 255 - Kt - Vt - Ct;
		return MaterialMath.SortWeights(K, V, C, U, Kt, Vt, Ct, Ut);
	}
}
