/*
 * Immutable set of up to eight container nodes plus a separate owner, compared by reference. With
 * fills the first empty slot and WithOwner replaces the owner; each returns a new value whose
 * constructor precomputes the hash from all nine references. FromNode puts one node in both roles,
 * gated by HasColor for the slot and HasDepth for the owner. In GetAt, index 0 is the owner and 1
 * to 8 are the slots.
 */
using System;


[TestHook]
[Flag]
[Inline]
internal partial struct ResourceBindings : IEquatable<ResourceBindings>
{
	[Factory]
	public static ResourceBindings FromNode( IContainerNode node )
	{
		// Starting from Empty means a null node yields a value with no slots and no owner.
		ResourceBindings bindings = Empty;
		if( node != null )
			bindings = bindings.With( node ).WithOwner( node );

		return bindings;
	}


	/// <summary>
	///   Attaches a node to the first available slot.
	/// </summary>
	[HotPath]
	public ResourceBindings With( IContainerNode node )
	{
		// Nodes that are null or fail HasColor are ignored, and the unchanged value is returned.
		if( node == null || !node.HasColor )
			return this;

		// Slots fill in order. For example, with slot1 and slot2 set, the node goes into slot3 and
		// the existing slots are copied unchanged.
		if( slot1 == null )
			return new ResourceBindings( owner, node );
		if( slot2 == null )
			return new ResourceBindings( owner, slot1, node );
		if( slot3 == null )
			return new ResourceBindings( owner, slot1, slot2, node );
		if( slot4 == null )
			return new ResourceBindings( owner, slot1, slot2, slot3, node );
		if( slot5 == null )
			return new ResourceBindings( owner, slot1, slot2, slot3, slot4, node );
		if( slot6 == null )
			return new ResourceBindings( owner, slot1, slot2, slot3, slot4, slot5, node );
		if( slot7 == null )
			return new ResourceBindings( owner, slot1, slot2, slot3, slot4, slot5, slot6, node );
		if( slot8 == null )
			return new ResourceBindings( owner, slot1, slot2, slot3, slot4, slot5, slot6, slot7, node );

		// When all eight slots are taken, the node is dropped and this value is returned as it is.
		return this;
	} // With()


	/// <summary>
	///   Determines whether a node is contained in the bindings represented by this instance.
	/// </summary>
	public bool Contains( IContainerNode node )
	{
		// Compares by reference rather than Equals and checks the owner as well as the slots; a
		// null node is never contained.
		return node != null
			&& ( (object) node == slot1
				|| (object) node == slot2
				|| (object) node == slot3
				|| (object) node == slot4
				|| (object) node == slot5
				|| (object) node == slot6
				|| (object) node == slot7
				|| (object) node == slot8
				|| (object) node == owner
			);
	} // Contains()


	[HotPath]
	public ResourceBindings WithOwner( IContainerNode node )
	{
		// The owner is replaced, and is cleared to null when the node fails HasDepth. The slots stay
		// the same.
		return new ResourceBindings( node != null && node.HasDepth ? node : null, slot1, slot2, slot3, slot4, slot5, slot6, slot7, slot8 );
	}


	public bool Equals( ResourceBindings other )
	{
		// Every field is compared by reference, so the same nodes placed in different slots
		// compare unequal.
		return
			(object) owner == other.owner &&
			(object) slot1 == other.slot1 &&
			(object) slot2 == other.slot2 &&
			(object) slot3 == other.slot3 &&
			(object) slot4 == other.slot4 &&
			(object) slot5 == other.slot5 &&
			(object) slot6 == other.slot6 &&
			(object) slot7 == other.slot7 &&
			(object) slot8 == other.slot8;
	}


	[HotPath]
	public IContainerNode GetAt( int index )
	{
		// Indices outside 0 to 8, negatives included, return null instead of throwing.
		switch( index )
		{
			case 0: return owner;
			case 1: return slot1;
			case 2: return slot2;
			case 3: return slot3;
			case 4: return slot4;
			case 5: return slot5;
			case 6: return slot6;
			case 7: return slot7;
			case 8: return slot8;
		}

		return null;
	}


	public int Count
	{
		get
		{
			// Scans from slot8 downward and ignores the owner, returning the highest occupied slot
			// number. For slots filled through With, this equals the number of nodes.
			if( slot8 != null )
				return 8;
			if( slot7 != null )
				return 7;
			if( slot6 != null )
				return 6;
			if( slot5 != null )
				return 5;
			if( slot4 != null )
				return 4;
			if( slot3 != null )
				return 3;
			if( slot2 != null )
				return 2;
			if( slot1 != null )
				return 1;

			return 0;
		}
	}
	public Size2 Layout
	{
		get
		{
			// The first slot's layout wins over the owner's. Size2.Zero is returned when both are
			// absent.
			if( slot1 != null )
				return slot1.Size;
			if( owner != null )
				return owner.Size;

			return Size2.Zero;
		}
	}


	public override int GetHashCode()
	{
		return hashCode;
	}


	public static readonly ResourceBindings Empty;


	private readonly IContainerNode slot1;
	private readonly IContainerNode slot2;
	private readonly IContainerNode slot3;
	private readonly IContainerNode slot4;
	private readonly IContainerNode slot5;
	private readonly IContainerNode slot6;
	private readonly IContainerNode slot7;
	private readonly IContainerNode slot8;
	private readonly IContainerNode owner;


	private readonly int hashCode;


	internal ResourceBindings( IContainerNode owner, IContainerNode slot1, IContainerNode slot2 = null, IContainerNode slot3 = null, IContainerNode slot4 = null, IContainerNode slot5 = null, IContainerNode slot6 = null, IContainerNode slot7 = null, IContainerNode slot8 = null )
	{
		this.owner = owner;
		this.slot1 = slot1;
		this.slot2 = slot2;
		this.slot3 = slot3;
		this.slot4 = slot4;
		this.slot5 = slot5;
		this.slot6 = slot6;
		this.slot7 = slot7;
		this.slot8 = slot8;

		// The hash starts from 0 with the owner and folds in slots 1 to 8 in order, so GetHashCode
		// only returns the stored value.
		int hash = HashCodeCombiner.MixObject( owner, 0 );
		hash = HashCodeCombiner.MixObject( slot1, hash );
		hash = HashCodeCombiner.MixObject( slot2, hash );
		hash = HashCodeCombiner.MixObject( slot3, hash );
		hash = HashCodeCombiner.MixObject( slot4, hash );
		hash = HashCodeCombiner.MixObject( slot5, hash );
		hash = HashCodeCombiner.MixObject( slot6, hash );
		hash = HashCodeCombiner.MixObject( slot7, hash );
		hash = HashCodeCombiner.MixObject( slot8, hash );

		hashCode = hash;
	} // ResourceBindings()
}
