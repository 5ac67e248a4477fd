/*
 * Wraps an array of SampleLevel objects as a cache key that can build a GPU resource. The From
 * factories take one level or an array. The private constructor stores the array and precomputes a
 * hash from its length and each element. Equals compares the arrays element by element, and
 * ReleaseResources disposes the levels before the base class runs.
 */
using System;


internal sealed partial class BufferArray : DisposableBase, ResolvedTexture, Disposable, IDisposableResource, IDisposable, IComparableKey, IEquatable<IComparableKey>
{
	[Factory]
	[Configure]
	public static BufferArray From( [Borrowed] SampleLevel level )
	{
		return new BufferArray( new[] { level } );
	} // From()


	[Factory]
	[Configure]
	public static BufferArray From( [Borrowed] SampleLevel[] levels )
	{
		return new BufferArray( levels );
	} // From()


	public IGridCell Create( RenderContext context )
	{
		return context.Graphics.Factory.CreateFrom( levels, true );
	} // Create()


	public bool Equals( IComparableKey other )
	{
		BufferArray array;
		if( ( array = other as BufferArray ) == null )
			return false;

		return EqualityHelper<SampleLevel>.ArraysEqual( levels, array.levels );
	} // Equals()


	public override int GetHashCode()
	{
		return hashCode;
	} // GetHashCode()


	protected override void ReleaseResources()
	{
		if( levels != null )
		{
			DisposableHelper<SampleLevel>.DisposeArray( levels );
			// Nulling the field makes any later call skip the dispose step.
			levels = null;
		}

		base.ReleaseResources();
	} // ReleaseResources()


	private BufferArray( [Borrowed] SampleLevel[] levels ) : base( false )
	{
		this.levels = levels;

		// The length seeds the hash and each element is then mixed in array order, so arrays with
		// the same elements in another order hash differently.
		int hash = HashCodeCombiner.MixInt( levels.Length, 0 );
		foreach( SampleLevel level in levels )
			hash = HashCodeCombiner.MixObject( level, hash );

		hashCode = hash;
	} // BufferArray()


	private readonly int hashCode;
	[Borrowed]
	private SampleLevel[] levels;
}
