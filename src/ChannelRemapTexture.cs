/*
 * Rebuilds each pixel of a source texture so that every output channel takes a value picked from
 * the input pixel by a selector code. Enter gets the source's buffer, decodes each packed pixel
 * into 16-bit red, green, blue and alpha plus a luma value, and writes the remapped pixel back
 * into that same buffer. The four selectors and the source node also drive equality, the cached
 * hash and the config written by ToConfig.
 */
using System;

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
		ChannelRemapTexture texture;
		if ((texture = comparee as ChannelRemapTexture) == null)
			return false;
		// The precomputed hash rejects most mismatches before the selectors and the source node
		// are compared.
		if (hash != texture.hash)
			return false;
		return red == texture.red && green == texture.green && blue == texture.blue && alpha == texture.alpha && source.Equals((IComparableKey)texture.source);
	}
	public override Int32 GetHashCode() =>
		hash;
	public override ColorBuffer Enter() {
		ColorBuffer buffer = source.Enter();
		Int64[] pixels = buffer.Samples;
		// Offset(c) gives the first sample index of row c, and x then advances one sample per
		// column across Width4.
		for (Int32 c = 0; c < buffer.Height4; ++c) {
			Int32 x = buffer.Offset(c);
			for (Int32 d = 0; d < buffer.Width4; ++d) {
				Int32 r = PackedColor.GetRed16(pixels[x]);
				Int32 g = PackedColor.GetGreen16(pixels[x]);
				Int32 bl = PackedColor.GetBlue16(pixels[x]);
				Int32 al = PackedColor.GetAlpha16(pixels[x]);
				Int32 l = PackedColor.ToLuma(pixels[x]);
				pixels[x] = PackedColor.FromChannels(Pack(r, g, bl, al, l, red), Pack(r, g, bl, al, l, green), Pack(r, g, bl, al, l, blue), Pack(r, g, bl, al, l, alpha));
				++x;
			}
		}
		return buffer;
	}
	internal ChannelRemapTexture(IScopeNode source, Int32 red, Int32 green, Int32 blue, Int32 alpha) {
		this.source = source;
		this.red = red;
		this.green = green;
		this.blue = blue;
		this.alpha = alpha;
		// The fields are readonly, so the hash is mixed once here from the source node and the
		// four selectors in a fixed order.
		Int32 n1 = HashCodeCombiner.CombineObject(source, 1599133583);
		n1 = HashCodeCombiner.MixInt(red, n1);
		n1 = HashCodeCombiner.MixInt(green, n1);
		n1 = HashCodeCombiner.MixInt(blue, n1);
		n1 = HashCodeCombiner.MixInt(alpha, n1);
		hash = n1;
	}
	[HotPath]
	private static Int32 Pack(Int32 red, Int32 green, Int32 blue, Int32 alpha, Int32 luma, Int32 channel) {
		switch (channel) {
		case -4: return 65535 - alpha;
		case -3: return 65535 - blue;
		case -2: return 65535 - green;
		case -1: return 65535 - red;
		case 0: return luma;
		case 1: return red;
		case 2: return green;
		case 3: return blue;
		case 4: return alpha;
		case 5: return 65535;
		default: return 0;
		}
	}
}
