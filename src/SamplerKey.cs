/*
 * Cache key that asks the grid source for a view built from a layout, size and flags. Equality is
 * by reference only, and the hash mixes the object itself with a fixed seed, so two keys holding
 * the same values remain separate entries.
 */
using System;


internal sealed class SamplerKey : IComparableKey, IEquatable<IComparableKey>
{
	/// <summary>
	///   Initializes a new <see cref="SamplerKey"/> instance.
	/// </summary>
	public SamplerKey( VertexLayout layout, int size, ShapeFlags flags = ShapeFlags.Default )
	{
		this.size = size;
		this.layout = layout;
		this.flags = flags;
	} // SamplerKey()


	/// <inheritdoc/>
	public IGridCell Create( RenderContext context )
	{
		return context.Graphics.GridSource.MakeView( layout, size, flags );
	} // Create()


	/// <inheritdoc/>
	public bool Equals( IComparableKey other )
	{
		return (object) other == this;
	} // Equals()


	/// <inheritdoc/>
	public override int GetHashCode()
	{
		return HashCodeCombiner.MixObject( this, 0x7fcc2365 );
	} // GetHashCode()


	private readonly int size;

	private readonly VertexLayout layout;

	private readonly ShapeFlags flags;
}
