internal abstract partial class GeometryBase
{
    /// <summary>The vertex layout of the built-in geometry and of particle vertices.</summary>
    public static VertexLayout VertexLayout => DefaultLayout;
}
