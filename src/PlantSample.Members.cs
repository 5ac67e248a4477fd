using System;

internal partial struct PlantSample
{
    /// <summary>The sample halfway to other: grid corner, position, density and height averaged, normal renormalised.</summary>
    public PlantSample Midpoint(PlantSample other)
    {
        Vector32 normal = new Vector32((Normal.X + other.Normal.X) * 0.5f, (Normal.Y + other.Normal.Y) * 0.5f, (Normal.Z + other.Normal.Z) * 0.5f);
        return new PlantSample(
            ProjectionMath.MidPoint(Corners, other.Corners),
            new Vector32((Position.X + other.Position.X) * 0.5f, (Position.Y + other.Position.Y) * 0.5f, (Position.Z + other.Position.Z) * 0.5f),
            normal.Normalize(),
            (Density + other.Density) * 0.5f,
            (Height + other.Height) * 0.5f);
    }
}
