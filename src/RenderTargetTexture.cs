using System;

/// <summary>
/// Texture backed by a render target resource. It can be bound but never read back: Resolve, Enter
/// and CreateTextureBuffer always throw.
/// </summary>
sealed class RenderTargetTexture : TextureSource {
	private readonly TextureKey target;
	private readonly Int32 hash;
	public override ConfigValue ToConfig() =>
		ConfigValue.EmptyValue;
	public override IGridCell Create(RenderContext a) {
		IContainerNode b;
		// If the resource cache has nothing for the target, Create yields null, so callers must
		// handle a null cell.
		b = (IContainerNode)a.Resources.GetOrCreate(target, null);
		if (b == null)
			return null;
		return b.Level.Clone();
	}
	public override Boolean Equals(IComparableKey other) {
		if ((Object)other == (Object)this)
			return true;
		RenderTargetTexture a;
		if ((a = other as RenderTargetTexture) == null)
			return false;
		return target.Equals(a.target);
	}
	public override Int32 GetHashCode() =>
		hash;
	public override SignedIntRaster Resolve(ColorMapping a) =>
		throw ArchiveIoException.ForFileError("ModelTexture_RenderTarget.ReadElevation", "Cannot read render target texture.");
	public override ColorBuffer Enter() =>
		throw ArchiveIoException.ForFileError("ModelTexture_RenderTarget.ReadPixels", "Cannot read render target texture.");
	public override SampleLevel CreateTextureBuffer() =>
		throw ArchiveIoException.ForFileError("ModelTexture_RenderTarget.ReadTexels", "Cannot read render target texture.");
	public override String ToString() =>
		TextBuilder.CreateParser("RenderTarget ( # )").Format(target.ToString(), (TextEscaper)null);
	internal RenderTargetTexture(TextureKey a) {
		target = a;
		// The hash is cached once. This is valid because target is readonly.
		hash = a.GetHashCode();
	}
}
