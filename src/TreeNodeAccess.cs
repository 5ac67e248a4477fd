using System;

/// <summary>
/// Node tests of a distance walk over two collider octrees. The context maps the first tree's space
/// into the second's; distances are measured in the first tree's space. The limit is a margin: nodes
/// are dropped only when they lie farther than the best distance plus the margin.
/// </summary>
internal struct TreeNodeAccess : IBlockProcessor<Bounds32, Vector3, Affine3d, double>
{
    /// <summary>The collider trees are octrees.</summary>
    private const int ChildCount = 8;

    /// <summary>0 drops the pair; otherwise 1 splits the first node, 2 the second (the larger one).</summary>
    public int ProcessRange(Bounds32 first, Bounds32 second, Affine3d context, double final, double result, double limit)
    {
        Bounds32 secondInFirst = Map(second, context, true);
        if (Distance(first, secondInFirst) >= result + limit)
        {
            return 0;
        }
        return Diagonal(first) >= Diagonal(secondInFirst) ? 1 : 2;
    }

    /// <summary>
    /// Tests the items of a leaf node (of table) against the bounds of the other tree's node: 0 drops
    /// the pair when they lie farther than the best distance plus the margin, 1 goes on.
    /// </summary>
    public int ProcessWithContext(bool reverse, Bounds32 item, Coder<Bounds32, Vector3> table, int index, Affine3d context, double final, double result, double limit)
    {
        Vector3 center = new Vector3(0.5 * (item.MinX + item.MaxX), 0.5 * (item.MinY + item.MaxY), 0.5 * (item.MinZ + item.MaxZ));
        double radius = 0.5 * Diagonal(item);
        double distance;
        if (reverse)
        {
            // The bounds belong to the first tree and the leaf to the second.
            radius = context.ScaleLength(radius);
            distance = context.UnscaleLength(table.Cost(index, context.TransformPoint(center), context.ScaleLength(result + limit) + radius) - radius);
        }
        else
        {
            radius = context.UnscaleLength(radius);
            distance = table.Cost(index, context.InverseTransformPoint(center), result + limit + radius) - radius;
        }
        return distance >= result + limit ? 0 : 1;
    }

    /// <summary>The order to visit the children of node, nearest to the seed bounds first, three bits a child.</summary>
    public int ProcessBlock(int node, int[] children, Bounds32[] bounds, Bounds32 seed, Affine3d context, bool reverse)
    {
        // reverse: the node is in the first tree and the seed in the second, so the seed is mapped back.
        Bounds32 other = Map(seed, context, reverse);
        int first = node * ChildCount;
        double[] distances = new double[ChildCount];
        for (int i = 0; i < ChildCount; i++)
        {
            int child = children[first + i];
            distances[i] = child < 0 ? double.MaxValue : Distance(bounds[child], other);
        }
        return ArrayUtil.SortOrder(distances[0], distances[1], distances[2], distances[3], distances[4], distances[5], distances[6], distances[7]);
    }

    /// <summary>The box holding the transformed (or inversely transformed) corners of a box.</summary>
    private static Bounds32 Map(Bounds32 box, Affine3d transform, bool inverse)
    {
        Bounds32 result = Bounds32.Inverted;
        for (int i = 0; i < 8; i++)
        {
            double x = (i & 1) == 0 ? box.MinX : box.MaxX;
            double y = (i & 2) == 0 ? box.MinY : box.MaxY;
            double z = (i & 4) == 0 ? box.MinZ : box.MaxZ;
            result = result.Expand(inverse ? transform.InverseTransformPoint(x, y, z) : transform.TransformPoint(x, y, z));
        }
        return result;
    }

    private static double Distance(Bounds32 a, Bounds32 b)
    {
        double dx = Math.Max(0d, Math.Max(a.MinX - b.MaxX, b.MinX - a.MaxX));
        double dy = Math.Max(0d, Math.Max(a.MinY - b.MaxY, b.MinY - a.MaxY));
        double dz = Math.Max(0d, Math.Max(a.MinZ - b.MaxZ, b.MinZ - a.MaxZ));
        return Math.Sqrt(dx * dx + dy * dy + dz * dz);
    }

    private static double Diagonal(Bounds32 box)
    {
        return GeometryUtil.Length(box.MaxX - box.MinX, box.MaxY - box.MinY, box.MaxZ - box.MinZ);
    }
}
