using System;

/// <summary>
/// Rebuilds each source pixel by picking every output channel through a selector code. Pack lists
/// the codes.
/// </summary>
sealed class ChannelRemapTexture : TextureSource {
	private readonly Int32 alpha;
	private readonly Int32 blue;
	private readonly Int32 green;
	private readonly Int32 hash;
	private readonly Int32 red;
	private readonly IScopeNode source;
	public override ConfigValue ToConfig() =>
		TextureSchema.Instance.Types().ChannelRemap.CreateConfig().NewInstance().SetConfigured("source", (IFactory)source).SetLong("red", red).SetLong("green", green).SetLong("blue", blue).SetLong("alpha", alpha).Resolve(this);
	public override Boolean Equals(IComparableKey comparee) {
		if ((Object)comparee == (Object)this)
			return true;
		ChannelRemapTexture a;
		if ((a = comparee as ChannelRemapTexture) == null)
			return false;
		// Comparing hashes first rejects most unequal instances before the field-by-field check.
		if (hash != a.hash)
			return false;
		return red == a.red && green == a.green && blue == a.blue && alpha == a.alpha && source.Equals((IComparableKey)a.source);
	}
	public override Int32 GetHashCode() =>
		hash;
	public override ColorBuffer Enter() {
		ColorBuffer a = source.Enter();
		Int64[] pixels = a.Samples;
		for (Int32 c = 0; c < a.Height4; ++c) {
			Int32 x = a.Offset(c);
			for (Int32 d = 0; d < a.Width4; ++d) {
				Int32 r = PackedColor.GetRed16(pixels[x]);
				Int32 g = PackedColor.GetGreen16(pixels[x]);
				Int32 bl = PackedColor.GetBlue16(pixels[x]);
				Int32 al = PackedColor.GetAlpha16(pixels[x]);
				Int32 l = PackedColor.ToLuma(pixels[x]);
				// All five inputs are read from the original pixel before it is overwritten. That
				// way red=2, green=1 swaps the two channels instead of duplicating one.
				pixels[x] = PackedColor.FromChannels(Pack(r, g, bl, al, l, red), Pack(r, g, bl, al, l, green), Pack(r, g, bl, al, l, blue), Pack(r, g, bl, al, l, alpha));
				++x;
			}
		}
		return a;
	}
	internal ChannelRemapTexture(IScopeNode a, Int32 b, Int32 x, Int32 y, Int32 c) {
		source = a;
		red = b;
		green = x;
		blue = y;
		alpha = c;
		// Mixes the same fields that Equals compares, so equal instances always hash alike.
		Int32 n1 = HashCodeCombiner.CombineObject(a, 1599133583);
		n1 = HashCodeCombiner.MixInt(b, n1);
		n1 = HashCodeCombiner.MixInt(x, n1);
		n1 = HashCodeCombiner.MixInt(y, n1);
		n1 = HashCodeCombiner.MixInt(c, n1);
		hash = n1;
	}
	[HotPath]
	private static Int32 Pack(Int32 a, Int32 b, Int32 x, Int32 y, Int32 c, Int32 d) {
		switch (d) {
		case -4: return 65535 - y;
		case -3: return 65535 - x;
		case -2: return 65535 - b;
		case -1: return 65535 - a;
		case 0: return c;
		case 1: return a;
		case 2: return b;
		case 3: return x;
		case 4: return y;
		case 5: return 65535;
		default: return 0;
		}
	}
}
