/*
 * Value-style cache key whose Create forwards its dimensions, usage flags, offset and mip bias to
 * the graphics container factory. Equals first checks identity and then compares all seven public
 * fields, including the label. GetHashCode returns a stored hash, and ToString returns the label.
 */
using System;


internal sealed class TextureKey : IComparableKey, IEquatable<IComparableKey>
{
	public IGridCell Create( RenderContext context )
	{
		return context.Graphics.CreateContainer( depth, width, usageFlags, byteOffset, mipBias, height );
	} // Create()


	public bool Equals( IComparableKey other )
	{
		if( (object) other == this )
			return true;

		if( !( other is TextureKey key ) )
			return false;

		return byteOffset == key.byteOffset && mipBias == key.mipBias && usageFlags == key.usageFlags && width == key.width && height == key.height && depth == key.depth && label.Equals( key.label );
	} // Equals()


	public override int GetHashCode()
	{
		return hashCode;
	} // GetHashCode()


	public override string ToString()
	{
		return label;
	} // ToString()


	public readonly long byteOffset;

	public readonly float mipBias;

	public readonly SurfaceFlags usageFlags;

	public readonly int width;

	public readonly string label;

	public readonly int height;

	public readonly int depth;

	private readonly int hashCode;
}
