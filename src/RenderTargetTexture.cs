/*
 * Stands for a texture rendered into a target named by a key, so it cannot be read as pixels,
 * elevation or texels, and each of those calls throws. Create looks the key up in the render
 * context's resources and returns a clone of the node's level, or null when the lookup gives null.
 * Equality and the hash depend only on the key.
 */
using System;

sealed class RenderTargetTexture : TextureSource {
	private readonly TextureKey target;
	private readonly Int32 hash;
	/// <summary>
	/// An empty config value is written for this texture.
	/// </summary>
	public override ConfigValue ToConfig() =>
		ConfigValue.EmptyValue;
	public override IGridCell Create(RenderContext context) {
		IContainerNode node;
		node = (IContainerNode)context.Resources.GetOrCreate(target, null);
		if (node == null)
			return null;
		return node.Level.Clone();
	}
	public override Boolean Equals(IComparableKey other) {
		if ((Object)other == (Object)this)
			return true;
		RenderTargetTexture texture;
		if ((texture = other as RenderTargetTexture) == null)
			return false;
		return target.Equals(texture.target);
	}
	public override Int32 GetHashCode() =>
		hash;
	public override SignedIntRaster Resolve(ColorMapping mapping) =>
		throw ArchiveIoException.ForFileError("ModelTexture_RenderTarget.ReadElevation", "Cannot read render target texture.");
	public override ColorBuffer Enter() =>
		throw ArchiveIoException.ForFileError("ModelTexture_RenderTarget.ReadPixels", "Cannot read render target texture.");
	public override SampleLevel CreateTextureBuffer() =>
		throw ArchiveIoException.ForFileError("ModelTexture_RenderTarget.ReadTexels", "Cannot read render target texture.");
	public override String ToString() =>
		TextBuilder.CreateParser("RenderTarget ( # )").Format(target.ToString(), (TextEscaper)null);
	internal RenderTargetTexture(TextureKey target) {
		this.target = target;
		hash = target.GetHashCode();
	}
}
