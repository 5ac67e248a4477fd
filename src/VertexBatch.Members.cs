using System.Collections.Generic;

internal sealed partial class VertexBatch
{
  /// <summary>
  /// One index per vertex of every key, in key order, into the vertices of <see cref="GetVertexData"/>:
  /// a key equal to the one before it reuses that key's vertices, as they were written only once.
  /// </summary>
  public override int[] GetIndices()
  {
    var indices = new List<int>();
    var firstVertex = 0;
    var previousFirst = 0;

    for (var vertexIndex = 0; vertexIndex < vertices.Count; vertexIndex++)
    {
      var vertex = vertices.GetAt(vertexIndex);
      var first = firstVertex;

      if ((vertexIndex > 0) && (vertex.Equals(vertices.GetAt(vertexIndex - 1))))
        first = previousFirst;
      else
        firstVertex += vertex.VertexCount;

      for (var i = 0; i < vertex.VertexCount; i++)
        indices.Add(first + i);

      previousFirst = first;
    }

    return indices.ToArray();
  }
}
