/*
 * Bundles the element references for one vertex key with a layout mode, a draw call and an edge.
 * The constructor computes the hash once from every element reference, the layout mode and the
 * edge, and leaves the draw call out. VertexBatch compares these keys so that it writes
 * consecutive equal keys only once.
 */
using System;

// ReSharper disable ExceptionNotDocumented
// ReSharper disable ExceptionNotDocumentedOptional

internal sealed partial class VertexKey : IEquatable<VertexKey>, IComparable<VertexKey>
{
  internal readonly VertexElement2 normalIndex;
  private readonly int _hashCode;
  internal readonly VertexElement2 vertexIndex;
  internal DrawCall _drawCall;
  internal readonly VertexElement2 texCoordIndex;
  internal readonly VertexElement2 positionIndex;
  internal LayoutMode material;
  private readonly Edge _edge;
  internal readonly VertexElement2 tangentIndex;
  internal readonly VertexElement2 colorIndex;
  internal readonly VertexElement2 auxIndex;

  /// <summary>
  /// Reports the Count of the vertexIndex element.
  /// </summary>
  public int Index => vertexIndex.Count;

  public override int GetHashCode() => _hashCode;

  /// <summary>
  /// Multiplies each edge component by 65536; for example, a component of 2 becomes 131072.
  /// </summary>
  private Vector3 ScaledEdge => Converter.ToVector(_edge).Scale(65536d);

  internal VertexKey(VertexElement2 positionIndex, VertexElement2 texCoordIndex,
    VertexElement2 tangentIndex, VertexElement2 colorIndex, VertexElement2 auxIndex,
    VertexElement2 normalIndex, VertexElement2 vertexIndex, LayoutMode material,
    Edge edge)
  {
    this.material = material;
    this.normalIndex = normalIndex;
    this.vertexIndex = vertexIndex;
    this.texCoordIndex = texCoordIndex;
    this.positionIndex = positionIndex;
    this.tangentIndex = tangentIndex;
    this.colorIndex = colorIndex;
    this.auxIndex = auxIndex;
    _edge = edge;

    // Each element's own hash is folded in with CombineInt, while the layout mode is mixed in as
    // its int value.
    var hashCode = 1213374194;

    hashCode = HashCodeCombiner.CombineInt(normalIndex.GetHashCode(), hashCode);
    hashCode = HashCodeCombiner.CombineInt(vertexIndex.GetHashCode(), hashCode);
    hashCode = HashCodeCombiner.CombineInt(texCoordIndex.GetHashCode(), hashCode);
    hashCode = HashCodeCombiner.CombineInt(positionIndex.GetHashCode(), hashCode);
    hashCode = HashCodeCombiner.MixInt((int) material, hashCode);
    hashCode = HashCodeCombiner.CombineInt(tangentIndex.GetHashCode(), hashCode);
    hashCode = HashCodeCombiner.CombineInt(colorIndex.GetHashCode(), hashCode);
    hashCode = HashCodeCombiner.CombineInt(auxIndex.GetHashCode(), hashCode);
    hashCode = HashCodeCombiner.CombineInt(edge.GetHashCode(), hashCode);

    _hashCode = hashCode;
  }
}
