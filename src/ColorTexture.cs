/*
 * Texture of a single colour. Enter returns a 4 by 4 buffer filled with the stored packed colour,
 * and the srgb flag is passed on when a texture buffer is created and written to config. Equality
 * and the cached hash both cover exactly the colour and the flag.
 */
using System;

sealed class ColorTexture : TextureSource {
	private readonly Int64 color;
	private readonly Int32 hash;
	private readonly bool srgb;
	public override ConfigValue ToConfig() =>
		TextureSchema.Instance.Types().Color.CreateConfig().NewInstance().SetString("color", PackedColor.BaseColors.Format(color)).SetBool("srgb", srgb).Resolve(this);
	public override PixelFormat Format =>
		PixelFormat.Rgba16;
	public override Boolean Equals(IComparableKey other) {
		if ((Object)other == (Object)this)
			return true;
		ColorTexture texture;
		if ((texture = other as ColorTexture) == null)
			return false;
		if (hash != texture.hash)
			return false;
		return color == texture.color && srgb == texture.srgb;
	}
	public override Int32 GetHashCode() =>
		hash;
	public override ColorBuffer Enter() {
		ColorBuffer pixels;
		pixels = ColorBuffer.Create(4, 4);
		pixels.FillValue(color, 0, 0, -1, -1, 1);
		return pixels;
	}
	public override SampleLevel CreateTextureBuffer() =>
		CreateBuffer(Format, srgb);
	internal ColorTexture(Int64 color, bool srgb) {
		this.color = color;
		this.srgb = srgb;
		Int32 hashCode = HashCodeCombiner.CombineLong(color, 1920416505);
		// The flag is mixed in as -1 for true and 0 for false.
		hashCode = HashCodeCombiner.MixInt(srgb ? -1 : 0, hashCode);
		hash = hashCode;
	}
}
