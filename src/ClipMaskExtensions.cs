/*
 * Classifies a volume against the first cursor.Position planes of an ICursor and packs the result
 * into a bit mask. Each overload starts from int.MaxValue, which sets bits 0 to 30, and clears the
 * bit of every plane the volume straddles. Planes named in skipMask keep their bit, and so do
 * planes the volume lies fully in front of. A volume fully behind any tested plane returns -1 at
 * once. The overloads differ only in the volume tested: a box by its eight corners, a sphere, or a
 * sphere swept along an offset.
 */
using System.Runtime.CompilerServices;

internal static class ClipMaskExtensions
{
    public static int ComputeMask(this ICursor cursor, Bounds bounds, int skipMask = 0)
    {
        int count = cursor.Position;
        int mask = int.MaxValue;
        int index = 0;
        while (index < count)
        {
            // Plane indices must stay below 31. Bit 31 is clear in int.MaxValue, so XOR on it
            // would set the sign bit instead of clearing a bit.
            int bit = 1 << index;
            if ((skipMask & bit) == 0)
            {
                Plane plane = cursor.Seek(index);
                bool inside = false;
                bool outside = false;
                for (int i = 0; i < 8; i++)
                {
                    // A corner lying exactly on the plane counts as inside.
                    if (plane.DistanceTo(bounds.GetCorner(i)) >= 0.0)
                    {
                        inside = true;
                    }
                    else
                    {
                        outside = true;
                    }
                }
                if (inside && outside)
                {
                    // Example: with three planes where only plane 1 is straddled, the result is
                    // int.MaxValue ^ 2.
                    mask ^= bit;
                }
                else if (outside)
                {
                    return -1;
                }
            }
            index++;
        }
        return mask;
    }

    [HotPath]
    public static int ComputeMask(this ICursor cursor, Vector3 start, double radius, Vector3 offset, int skipMask = 0)
    {
        int count = cursor.Position;
        int mask = int.MaxValue;
        for (int index = 0; index < count; index++)
        {
            int bit = 1 << index;
            if ((skipMask & bit) == 0)
            {
                Plane plane = cursor.Seek(index);
                double distance = plane.DistanceTo(start);
                // The swept sphere is rejected only when both its start and its end are more than
                // radius behind the plane. With radius 1, a start at -3 and an end at 0.5 falls
                // through and clears the bit.
                if (distance < -radius)
                {
                    if (plane.DistanceTo(start.Add(offset)) < -radius)
                    {
                        return -1;
                    }
                }
                else if (distance > radius && plane.DistanceTo(start.Add(offset)) > radius)
                {
                    // Both ends are more than radius in front, so the plane cannot cut the sweep
                    // and its bit stays set.
                    continue;
                }
                mask ^= bit;
            }
        }
        return mask;
    }

    [HotPath]
    public static int ComputeMask(this ICursor cursor, Bounds3 sphere, int skipMask = 0)
    {
        return ClipMaskExtensions.ComputeMask(cursor, sphere.Center, sphere.Radius, skipMask);
    }

    [HotPath]
    public static int ComputeMask(this ICursor cursor, Vector3 center, double radius, int skipMask = 0)
    {
        int count = cursor.Position;
        int mask = int.MaxValue;
        int index = 0;
        while (index < count)
        {
            int bit = 1 << index;
            if ((skipMask & bit) == 0)
            {
                double distance = cursor.Seek(index).DistanceTo(center);
                // Touching from behind (distance exactly -radius) already rejects. A distance of
                // exactly radius leaves the bit set.
                if (distance <= -radius)
                {
                    return -1;
                }
                if (distance < radius)
                {
                    mask ^= bit;
                }
            }
            index++;
        }
        return mask;
    }
}
