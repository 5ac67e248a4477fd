using System;

internal sealed partial class VertexUpdater
{
    /// <summary>An updater that builds its caster volumes into <paramref name="mesher"/>.</summary>
    public VertexUpdater(MarchingTetrahedra mesher) : this()
    {
        this.mesher = mesher;
    }

    ViewFrame IHasPrimary.Primary
    {
        get { return this.ViewSource; }
        set { this.ViewSource = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.Quality; }
        set { this.Quality = value; }
    }

    float IFloatScalar.Ratio
    {
        get { return this.ViewDistance; }
        set { this.ViewDistance = value; }
    }

    float IFilter.Single
    {
        get { return this.minDistance; }
        set { this.MinDistance = value; }
    }
}
