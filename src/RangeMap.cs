/// <summary>
/// Range allocator keyed by int. Coordinates pass through unchanged.
/// </summary>
internal sealed class RangeMap : FreeRangeAllocator<int, int, Point>
{
	/// <inheritdoc/>
	public override int EncodeRegion( int value )
	{
		return Allocate( value );
	} // EncodeRegion()


	/// <inheritdoc/>
	public override Point GetRect( int value )
	{
		int slot;
		if( ( slot = FindSlot( value ) ) < 0 )
			return Point.NotFound;

		int length;
		if( ( length = runLengths[slot] ) <= 0 )
			return Point.NotFound;

		// The start comes from the previous slot's run through Abs, and 0 for the first slot. The
		// second part is this run's length.
		return Point.FromBounds( slot > 0 ? MathUtil.Abs( runLengths[slot - 1] ) : 0, length );
	} // GetRect()


	/// <inheritdoc/>
	public override int PackCoord( int value )
	{
		return value;
	} // PackCoord()


	/// <inheritdoc/>
	public override int UnpackCoord( int value )
	{
		return value;
	} // UnpackCoord()
}
