/*
 * An immutable record built by LodSelector.CreatePatch, pairing the MeshJob to draw with the tree,
 * key, three integers passed through by CreatePatch, and the two coefficient vectors from
 * SolveBilinear. Negative child and faces arguments are stored as -1.
 */
using System;

[Tag]
[Flag]
[Inline]
internal partial struct RegionPatch : IOrderedSink<RegionPatch>, IOrderedValue<RegionPatch>, IComparable<RegionPatch>, IEquatable<RegionPatch>
{
	public static readonly RegionPatch Empty;

	public readonly ITree tree;

	public readonly int level;

	public readonly int childIndex;

	public readonly MeshJob job;

	public readonly FloatVector4 minCorner;

	public readonly FloatVector4 maxCorner;

	public readonly PatchKey key;

	public readonly int mask;

	public bool IsRoot
	{
		get { return this.FaceMask == 0 || this.Side == Orientation.None; }
	}

	internal RegionPatch(MeshJob a, PatchKey b, ITree x, int y, int child, int faces, FloatVector4 min, FloatVector4 max)
	{
		this.tree = x;
		this.level = y;
		this.childIndex = child < 0 ? -1 : child;
		this.job = a;
		this.key = b;
		this.mask = faces < 0 ? -1 : faces;
		this.minCorner = min;
		this.maxCorner = max;
	}

	static RegionPatch()
	{
	}
}
