/// <summary>
/// The altitude ranges in which layers mask, blend or hide the terrain, and the light direction
/// used for shading. The view hands it to the tile's data source as one of its options.
/// </summary>
internal sealed class LayerFilter : IVector
{
    public UnitMap MaskRange = UnitMap.Everything;

    public UnitMap AlphaRange = UnitMap.Everything;

    public UnitMap HiddenRange = UnitMap.Everything;

    public Vector3 LightDirection;

    public IVector Add(IVector other) => new VectorSet(new IVector[] { this }).Add(other);

    public bool Contains(IVector other) => new VectorSet(new IVector[] { this }).Contains(other);

    public IVector Remove(IVector other) => new VectorSet(new IVector[] { this }).Remove(other);

    /// <summary>The filter holds no values at grid positions, so none is taken.</summary>
    public bool TrySet(int x, int y, int z, double value) => false;

    public void Normalize()
    {
        this.LightDirection = this.LightDirection.Normalize();
    }

    /// <summary>The light direction is the one derived value: it is kept at unit length.</summary>
    public void Update() => this.Normalize();

    /// <summary>The altitude ranges are tested against the vertex positions.</summary>
    public void Visit(Mesh mesh) => mesh.Require(VertexAttribute.Position);
}
