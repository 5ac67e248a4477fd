/*
 * Builds clip planes from a point set as seen in the frame given by Anchor. BuildSegments moves
 * each point into that frame and keeps its X and Y for a 2D convex hull. It keeps the largest Z as
 * a depth, then trims the hull to at most maxSides corners by dropping the flattest ones. The
 * depth and every hull edge then become a Plane mapped back through the inverse transform. Seek
 * hands those planes out by index in the form ClipMaskExtensions reads, and SegmentCount says how
 * many are valid. Anchor must be set before BuildSegments, because the planes use the transforms
 * current at that call.
 */
using System;
using System.Collections;

internal sealed partial class HullBuilder : ICursor
{
    /// <summary>
    /// Working polygon for the monotone-chain hull; every BuildSegments call clears and refills it.
    /// </summary>
    private readonly Deque<Point2> hull;

    private Matrix42 transform;

    private Matrix42 inverseTransform;

    private int segmentCount;

    /// <summary>
    /// Slot 0 holds the depth plane and slots 1 to 30 hold the edge planes, matching the clamp of
    /// maxSides to 30.
    /// </summary>
    private readonly Plane[] planes;

    private readonly ArrayList<Point2> points;

    /// <summary>
    /// Largest Z among the transformed points, used as the offset of the depth plane.
    /// </summary>
    private double maxDepth;

    public Matrix42 Anchor
    {
        set
        {
            // Setting the transform also refreshes its inverse, so planes built in the local frame
            // can be mapped back.
            this.transform = value;
            this.inverseTransform = this.transform.Inverse;
        }
    }

    public int SegmentCount
    {
        get
        {
            return this.segmentCount;
        }
    }

    public HullBuilder()
    {
        this.transform = Matrix42.Identity;
        this.inverseTransform = Matrix42.Identity;
        this.planes = new Plane[31];
        this.hull = new Deque<Point2>(12);
        this.points = new ArrayList<Point2>(12);
    }

    public void ResetSegments()
    {
        this.segmentCount = 0;
    }

    public void BuildSegments(IReadOnlyArray<Vector3> source, int maxSides = 30)
    {
        // Fewer than three points, or a side limit of zero, yields no planes at all, not even the
        // depth plane.
        if (maxSides == 0 || source.Length < 3)
        {
            this.ResetSegments();
            return;
        }
        this.hull.Clear();
        this.points.Clear();
        // Any other limit is clamped to 3..30, so the edge planes plus the depth plane fit in the
        // 31-slot array.
        maxSides = MathUtil.Clamp(maxSides, 3, 30);
        this.maxDepth = double.MinValue;
        Vector3 local;
        Point2 corner;
        Vector3[] sourceArray = source.Array;
        int count = source.Length;
        for (int i = 0; i < count; i++)
        {
            local = this.transform.Transform(sourceArray[i], 1.0);
            this.points.Add(new Point2(local.X, local.Y));
            if (local.Z > this.maxDepth)
            {
                this.maxDepth = local.Z;
            }
        }
        Point2[] sorted = this.points.Items;
        count = this.points.Count;
        // The sort orders by X only, so points with equal X end up in no defined order among
        // themselves.
        HullBuilder.SortByX(sorted, 0, count - 1);
        int size = 0;
        int index = 0;
        while (index < count)
        {
            // This is the lower chain, built left to right. The last point is popped while it
            // makes a clockwise or straight turn with the new one, so collinear points are dropped
            // and the chain turns counterclockwise.
            while (size >= 2 && HullBuilder.IsRightTurn(this.hull.GetAt(size - 2), this.hull.GetAt(size - 1), sorted[index]))
            {
                this.hull.RemoveLast();
                size--;
            }
            this.hull.AddLast(sorted[index]);
            size++;
            index++;
        }
        // The rightmost point is removed here because the upper pass starts by adding it again.
        this.hull.RemoveLast();
        size--;
        // lowerLimit keeps the upper pass from popping into the finished lower chain: it may pop
        // only while at least two upper points sit on the deque.
        int lowerLimit = size + 2;
        for (int j = count - 1; j >= 0; j--)
        {
            while (size >= lowerLimit && HullBuilder.IsRightTurn(this.hull.GetAt(size - 2), this.hull.GetAt(size - 1), sorted[j]))
            {
                this.hull.RemoveLast();
                size--;
            }
            this.hull.AddLast(sorted[j]);
            size++;
        }
        // The upper pass ends on the leftmost point, which already starts the lower chain, so that
        // duplicate is dropped.
        this.hull.RemoveLast();
        // Each pass removes the single corner whose triangle with its two neighbours has the
        // smallest area, until at most maxSides corners remain. Ties go to the lowest position.
        while (this.hull.Count > maxSides)
        {
            int hullCount = this.hull.Count;
            corner = this.hull.GetAt(hullCount - 1);
            Point2 next = this.hull.GetAt(0);
            double smallestArea = double.MaxValue;
            double smallestIndex = -1.0;
            for (int k = 0; k < hullCount; k++)
            {
                // In iteration k, corner is hull[k], previous is the corner before it and next is
                // the one after it, wrapping at both ends.
                Point2 previous = corner;
                corner = next;
                next = this.hull.GetAt((k + 1) % hullCount);
                double area = MathUtil.Abs(GeometryUtil.TriangleArea(previous, corner, next));
                if (!(area >= smallestArea))
                {
                    smallestArea = area;
                    smallestIndex = (double)k;
                }
            }
            // Rotating the whole deque once keeps the corner order and leaves out only the corner
            // at smallestIndex.
            for (int l = 0; l < hullCount; l++)
            {
                Point2 item = this.hull.RemoveFirst();
                if (l != (int)smallestIndex)
                {
                    this.hull.AddLast(item);
                }
            }
        }
        // The depth plane faces -Z in the local frame with maxDepth as its offset. Like the edge
        // planes, it is mapped back through the inverse transform.
        this.planes[0] = Plane.FromNormal(new Vector3(0.0, 0.0, -1.0), this.maxDepth).Transform(this.inverseTransform);
        this.segmentCount = 1;
        // A hull of fewer than three corners, as from collinear input, gives only the depth plane.
        if (this.hull.Count >= 3)
        {
            corner = this.hull.GetAt(this.hull.Count - 1);
            for (int m = 0; m < this.hull.Count; m++)
            {
                Point2 previous = corner;
                corner = this.hull.GetAt(m);
                // Each edge runs from previous to corner. Turning its unit direction left by (-y,
                // x) gives a normal toward the interior of the counterclockwise hull. Example: the
                // edge (0,0) to (1,0) gives normal (0,1), and the offset -normal·previous is 0.
                Vector3 normal = Converter.ToVector3(corner.Subtract(previous).Normalize());
                normal = new Vector3(-normal.Y, normal.X, 0.0);
                this.planes[this.segmentCount++] = Plane.FromNormal(normal, -normal.Dot(previous.X, previous.Y, 0.0)).Transform(this.inverseTransform);
            }
        }
    }

    public Plane Seek(int index)
    {
        return this.planes[index];
    }

    [HotPath]
    private static int CompareX(Point2 left, Point2 right)
    {
        // Compares X only; any comparison involving NaN reports equal.
        if (!(left.X < right.X))
        {
            return left.X > right.X ? 1 : 0;
        }
        return -1;
    }

    /// <summary>
    /// Quicksort on items[low..high] inclusive. It switches to insertion sort below 24 elements and
    /// uses the median of the first, middle and last items as pivot. It recurses only into the
    /// smaller part and loops on the larger, which keeps recursion depth near log2 of the length.
    /// </summary>
    private static void SortByX(Point2[] items, int low, int high)
    {
        while (true)
        {
            if (high - low < 24)
            {
                int i = low + 1;
                while (i <= high)
                {
                    int j;
                    Point2 previous;
                    Point2 item = items[j = i];
                    while (j > 0 && HullBuilder.CompareX(item, previous = items[j - 1]) < 0)
                    {
                        items[j--] = previous;
                    }
                    items[j] = item;
                    i++;
                }
                break;
            }
            // These three compare-and-swaps order items[low], items[middle] and items[high],
            // leaving the median in pivot.
            Point2 swap = items[low];
            Point2 pivot;
            if (HullBuilder.CompareX(swap, pivot = items[high]) > 0)
            {
                items[low] = pivot;
                items[high] = swap;
            }
            int middle = low + high >> 1;
            swap = items[low];
            if (HullBuilder.CompareX(swap, pivot = items[middle]) > 0)
            {
                items[low] = pivot;
                items[middle] = swap;
            }
            swap = items[high];
            if (HullBuilder.CompareX(pivot = items[middle], swap) > 0)
            {
                items[high] = pivot;
                items[middle] = pivot = swap;
            }
            int left = low;
            int right = high;
            do
            {
                while (HullBuilder.CompareX(items[left], pivot) < 0)
                {
                    left++;
                }
                while (HullBuilder.CompareX(items[right], pivot) > 0)
                {
                    right--;
                }
                if (left >= right)
                {
                    break;
                }
                swap = items[left];
                items[left++] = items[right];
                items[right--] = swap;
            }
            while (left <= right);
            if (left - low < high - right)
            {
                if (left > low)
                {
                    HullBuilder.SortByX(items, low, left - 1);
                }
                low = right + 1;
            }
            else
            {
                if (right < high)
                {
                    HullBuilder.SortByX(items, right + 1, high);
                }
                high = left - 1;
            }
        }
    }

    [HotPath]
    private static bool IsRightTurn(Point2 first, Point2 second, Point2 third)
    {
        // Z of the cross product of (second - first) and (third - second). Zero or negative means
        // a clockwise or straight turn.
        return (second.X - first.X) * (third.Y - second.Y) - (second.Y - first.Y) * (third.X - second.X) <= 0.0;
    }
}
