/*
 * An immutable value that names a mesh cell by index, a 4-bit mask of the quadrants to draw, and
 * the orientation it was built for. RegionMesher creates these directly, and RegionPatch carries
 * one. Write turns a job into index ranges on a grid state: mask 15 draws the cell's whole bounds,
 * and any other mask draws one range for each set quadrant.
 */
using System;

[Tag]
[Flag]
[Inline]
internal partial struct MeshJob : IOrderedSink<MeshJob>, IOrderedValue<MeshJob>, IComparable<MeshJob>, IEquatable<MeshJob>
{
	public static readonly MeshJob Empty;

	private readonly Orientation side;

	private readonly int faceMask;

	private readonly int index;

	public Orientation Side
	{
		get { return this.side; }
	}

	public bool IsRoot
	{
		get { return this.FaceMask == 0 || this.Side == Orientation.None; }
	}

	public int FaceMask
	{
		get { return this.faceMask; }
	}

	public int Index
	{
		get { return this.index; }
	}

	public int CompareTo(MeshJob other)
	{
		return ArrayUtil.Compare(this.index, other.index);
	}

	public bool Equals(MeshJob other)
	{
		// Side is left out of equality, and ordering uses the index alone.
		return this.faceMask == other.faceMask && this.index == other.index;
	}

	public void Write(Triangulator2 writer, IGridState state)
	{
		IndexRange range;
		if (this.faceMask == 15)
		{
			range = writer.GetRangeForBox(writer.GetBoundsOf(this.index));
			if (range.IsEmpty)
			{
				return;
			}
			range.Apply(state);
			return;
		}

		for (int i = 0; i < 4; i++)
		{
			if ((this.faceMask & 1 << i) != 0)
			{
				range = writer.GetRangeForBox(writer.GetBounds(this.index, i));
				if (!range.IsEmpty)
				{
					range.Apply(state);
				}
			}
		}
	}

	internal MeshJob(int a, int b, Orientation x)
	{
		this.index = a;
		this.faceMask = b;
		this.side = x;
	}

	static MeshJob()
	{
	}
}
