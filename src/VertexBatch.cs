// ReSharper disable ExceptionNotDocumented
// ReSharper disable ExceptionNotDocumentedOptional

internal sealed partial class VertexBatch : GeometryBase
{
  private RankedTreeMap<int, ImageBytes> _imageBytes;

  private int _hashCode;
  private int _componentCount;
  /// <summary>
  /// Holds the keys in the order they were added, which is also the order GetVertexData writes them
  /// in.
  /// </summary>
  internal ArrayList<VertexKey> vertices;
  private int _componentSize;
  private NameFlags _vertexFormat;

  public override int ComponentCount => _componentCount;
  public override int ComponentSize => _componentSize;
  public override NameFlags VertexFormat => _vertexFormat;

  public override bool Equals(IComparableKey other)
  {
    if ((object) other == (object) this)
      return true;

    var that = (object) other as VertexBatch;

    if (that == null)
      return false;

    // Equality compares only the vertex key lists.
    return EqualityHelper<VertexKey>.AreEqual(vertices,
      that.vertices);
  }

  public override int GetHashCode() => _hashCode;

  internal VertexBatch()
  {
    vertices = new ArrayList<VertexKey>(12);
  }

  internal void AddVertex(VertexKey vertex)
  {
    vertices.Add(vertex);
  }

  public override Mesh GetVertexData()
  {
    // One ImageCache serves every key, so each image index opens at most one stream, and the
    // finally disposes them all.
    var imageCache = new ImageCache(_imageBytes);

    try
    {
      var mesh = MeshUtil.CreateMesh(_vertexFormat, _componentSize);

      var firstVertex = 0;

      for (var vertexIndex = 0; vertexIndex < vertices.Count; vertexIndex++)
      {
        var vertex = vertices.GetAt(vertexIndex);

        // consecutive equal vertex keys are written only once
        if ((vertexIndex > 0) && (vertex.Equals(vertices.GetAt(vertexIndex - 1))))
          continue;

        vertex.WriteVertices(imageCache, mesh, firstVertex);

        // Keys are written back to back: with counts 3 and 4, the first starts at 0 and the second
        // at 3, and a skipped key does not move the start.
        firstVertex += vertex.VertexCount;
      }

      return mesh;
    }
    finally
    {
      imageCache.Dispose();
    }
  }
}
