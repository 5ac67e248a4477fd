using System;

internal sealed partial class SectorPlanter
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Primary; }
        set { this.Primary = value; }
    }
}

internal sealed partial class SectorPlanter
{
    /// <summary>
    /// Plants the quadrant center-a-corner-b of a cell with no grandchild there (a and b are the
    /// samples halfway along the cell edges that meet at corner). A quadrant wider than half the
    /// scale is split into four, one level deeper, down to the finest grid level (29); a smaller one
    /// gets at most one instance, by the same deterministic tests as PlantCell.
    /// </summary>
    private void PlantEdge(int depth, PlantSample a, PlantSample b, PlantSample center, PlantSample corner)
    {
        PlantSample middle = center.Midpoint(corner);
        if (depth < 29 && center.DistanceFrom(corner.Position) * 0.5f >= halfScale)
        {
            PlantSample centerA = center.Midpoint(a), centerB = center.Midpoint(b);
            PlantSample cornerA = a.Midpoint(corner), cornerB = b.Midpoint(corner);
            depth++;
            PlantEdge(depth, cornerA, cornerB, middle, corner);
            PlantEdge(depth, centerA, cornerA, middle, a);
            PlantEdge(depth, cornerB, centerB, middle, b);
            PlantEdge(depth, centerB, centerA, middle, center);
            return;
        }

        float slope = minSlope != maxSlope ? middle.Height : 0f;
        if (slope < minSlope || slope > maxSlope)
            return;
        int weight = (int)(middle.Density * 255f);
        if (weight < minValue || weight > maxValue)
            return;
        int hash = HashCoords(middle.Corners.X, middle.Corners.Y, middle.Corners.Z);
        if (density * weight < (hash & 262143))
            return;

        // u and v place the instance bilinearly in the quadrant (center at 0,0, corner at 1,1);
        // strength 0 keeps it at the quadrant's middle.
        float u = 0.5f + strength * ((hash & 65535) / 65535f - 0.5f);
        float v = 0.5f + strength * ((hash >> 16 & 65535) / 65535f - 0.5f);
        float wc = (1f - u) * (1f - v), wa = u * (1f - v), wb = (1f - u) * v, wk = u * v;
        Vector3 position = origin.Offset(
            (double)(center.Position.X * wc + a.Position.X * wa + b.Position.X * wb + corner.Position.X * wk),
            (double)(center.Position.Y * wc + a.Position.Y * wa + b.Position.Y * wb + corner.Position.Y * wk),
            (double)(center.Position.Z * wc + a.Position.Z * wa + b.Position.Z * wb + corner.Position.Z * wk));
        Vector32 normal = new Vector32(
            center.Normal.X * wc + a.Normal.X * wa + b.Normal.X * wb + corner.Normal.X * wk,
            center.Normal.Y * wc + a.Normal.Y * wa + b.Normal.Y * wb + corner.Normal.Y * wk,
            center.Normal.Z * wc + a.Normal.Z * wa + b.Normal.Z * wb + corner.Normal.Z * wk).Normalize();
        float spread = MathUtil.Max(MathUtil.Max(normal.AngleTo(center.Normal), normal.AngleTo(corner.Normal)), MathUtil.Max(normal.AngleTo(a.Normal), normal.AngleTo(b.Normal)));
        Vector32 direction = a.Position.Subtract(b.Position);
        float size = kernel.Plant(position, normal, spread, currentDirection, direction.Normalize(), weight * 0.003921569f, hash, currentTag, output.WriteChunk(kernel.Steps));
        if (size >= 0f)
            AddToBounds(position, size);
    }
}

internal sealed partial class SectorPlanter
{
    /// <summary>The stream the planted instances are written to before they are split into grid blocks.</summary>
    public MemoryDataStream Stream
    {
        get { return buffer; }
        set { buffer = value; }
    }

    /// <summary>True when a pass reused stale sectors, so another pass is due (IsActive).</summary>
    public bool HasChanges => IsActive;

    public void SetPlant(PlantSettings value) => Configure(value);
}
