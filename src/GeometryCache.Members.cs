using System;

internal sealed partial class GeometryCache
{
    ViewFrame IHasPrimary.Primary
    {
        get { return this.Projection; }
        set { this.Projection = value; }
    }

    CameraSettings IHasTertiary.Tertiary
    {
        get { return this.DistanceMetric; }
        set { this.DistanceMetric = value; }
    }

    float IFloatScalar.Ratio
    {
        get { return this.Tolerance; }
        set { this.Tolerance = value; }
    }
}

internal sealed partial class GeometryCache
{
    /// <summary>Same as <see cref="AddGeometry"/>.</summary>
    public void Add(IColumnSpec geometry) => AddGeometry(geometry);

    /// <summary>Same as <see cref="ClearGeometries"/>.</summary>
    public void Clear() => ClearGeometries();
}
