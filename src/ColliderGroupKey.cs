/// <summary>
/// Builds an equality key for a group of members. Create keeps only members that have a type and a
/// non-empty range, sorts them by type hash and then by range fields, and stores each type with its
/// material removed beside its range. The constructor folds the option bits and every key and range
/// field into one hash up front. GetHashCode is then a field read, and Equals can reject on the
/// hash before it compares the two sequences.
/// </summary>
[TestHook]
[Flag]
[Inline]
internal struct ColliderGroupKey : System.IEquatable<ColliderGroupKey>
{
	/// <summary>
	/// Never assigned, so its arrays are null and IsDefault is true for it, as for any
	/// default(ColliderGroupKey).
	/// </summary>
	public static readonly ColliderGroupKey Empty;
	private readonly PrimitiveRange[] ranges;
	internal readonly int options;
	private readonly IComparableKey[] keys;
	private readonly int hash;
	public bool IsDefault
	{
		get
		{
			return ranges == null || keys == null;
		}
	}
	[Factory]
	public static ColliderGroupKey Create(IReadOnlyList<IMemberSymbol> members, ScanFlags flags)
	{
		IIndexedList<IMemberSymbol> list = new ArrayList<IMemberSymbol>(12);
		for (int i = 0; i < members.Length; i++)
		{
			IMemberSymbol member = members.GetAt(i);
			if (member.Type != null && member.Range.Count != 0)
			{
				list.Add(member);
			}
		}
		IMemberSymbol[] sorted = list.ToArray();
		// The sort order is type hash, then indexed flag, topology, start and count.
		ArrayUtil2<IMemberSymbol>.Sort(sorted, new Comparison2<IMemberSymbol>(CompareMembers));
		IComparableKey[] keys = new IComparableKey[sorted.Length];
		PrimitiveRange[] ranges = new PrimitiveRange[sorted.Length];
		for (int i = 0; i < sorted.Length; i++)
		{
			keys[i] = sorted[i].Type.WithMaterial(null);
			ranges[i] = sorted[i].Range;
		}
		// Only the NoCollide bit of flags is kept, so keys that differ only in other scan flags
		// compare equal.
		return new ColliderGroupKey(keys, ranges, (int)(flags & ScanFlags.NoCollide));
	}
	[Skip]
	public bool Equals(ColliderGroupKey other)
	{
		// The cheapest test comes first; equal keys always have equal hashes because both are
		// built from the same fields.
		if (hash != other.hash)
		{
			return false;
		}
		if (options != other.options)
		{
			return false;
		}
		if (!EqualityHelper<IComparableKey>.SequenceEqual(keys, other.keys))
		{
			return false;
		}
		if (!DefaultEquality<PrimitiveRange>.SequenceEqual(ranges, other.ranges))
		{
			return false;
		}
		return true;
	}
	[Skip]
	public override int GetHashCode()
	{
		return hash;
	}
	private ColliderGroupKey(IComparableKey[] keys, PrimitiveRange[] ranges, int flags)
	{
		this.keys = keys;
		this.ranges = ranges;
		options = flags;
		int combined = HashCodeCombiner.MixInt(flags, 0);
		for (int i = 0; i < keys.Length; i++)
		{
			combined = HashCodeCombiner.CombineObject(keys[i], combined);
			combined = HashCodeCombiner.MixInt((int)ranges[i].Topology, combined);
			combined = HashCodeCombiner.MixInt(ranges[i].Indexed ? (-1) : 0, combined);
			combined = HashCodeCombiner.MixInt(ranges[i].Count, combined);
			combined = HashCodeCombiner.MixInt(ranges[i].Start, combined);
		}
		hash = combined;
	}
	private static int CompareMembers(IMemberSymbol first, IMemberSymbol second)
	{
		ITypeRef firstType = first.Type;
		if (firstType != null)
		{
			firstType = firstType.WithMaterial(null);
		}
		ITypeRef secondType = second.Type;
		if (secondType != null)
		{
			secondType = secondType.WithMaterial(null);
		}
		// A missing type hashes as 0, which places it after negative hashes and before positive
		// ones.
		int firstHash = (firstType != null) ? firstType.GetHashCode() : 0;
		int secondHash = (secondType != null) ? secondType.GetHashCode() : 0;
		int result;
		if ((result = ArrayUtil.Compare(firstHash, secondHash)) != 0)
		{
			return result;
		}
		PrimitiveRange firstRange = first.Range;
		PrimitiveRange secondRange = second.Range;
		if ((result = ArrayUtil.Compare(firstRange.Indexed, secondRange.Indexed)) != 0)
		{
			return result;
		}
		if ((result = ArrayUtil.Compare((int)firstRange.Topology, (int)secondRange.Topology)) != 0)
		{
			return result;
		}
		if ((result = ArrayUtil.Compare(firstRange.Start, secondRange.Start)) != 0)
		{
			return result;
		}
		if ((result = ArrayUtil.Compare(firstRange.Count, secondRange.Count)) != 0)
		{
			return result;
		}
		return 0;
	}
	static ColliderGroupKey()
	{
	}
}
