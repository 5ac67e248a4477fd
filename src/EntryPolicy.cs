/// <summary>
///   Implements the entry policy required by an instance of the internal <see cref="LruCache{IComparableKey}"/> class.
/// </summary>
internal sealed class EntryPolicy : ISlot<IComparableKey>
{
	/// <inheritdoc/>
	public bool ShouldKeep( int index, bool force )
	{
		// Empty slots and slots that have not started are reported as keepable.
		IGridCell resource;
		if( ( resource = resources[index] ) == null || !StateExtensions.IsStarted( resource ) )
			return true;

		// Loaded entries follow CanEvict. Borrowed entries are kept only while Validate fails.
		if( loaded[index] )
			return resource.CanEvict;

		return !resource.Validate();
	} // ShouldKeep()


	/// <inheritdoc/>
	public void OnMoved( int from, int to, IComparableKey key, int previous, IComparableKey previousKey )
	{
	} // OnMoved()


	/// <summary>
	///   (Internal) Initializes a new <see cref="EntryPolicy"/> instance.
	/// </summary>
	internal EntryPolicy( bool[] loaded, IGridCell[] resources )
	{
		// These are the cache's own arrays shared by reference, so the policy always sees the
		// current slot state.
		this.loaded = loaded;
		this.resources = resources;
	} // EntryPolicy()


	private readonly IGridCell[] resources;

	private readonly bool[] loaded;
}
