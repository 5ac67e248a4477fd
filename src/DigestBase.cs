/// <summary>
/// ハッシュ値取得アルゴリズムの抽象クラスです
/// </summary>
internal abstract partial class DigestBase : IByteRegion {

  public abstract int BlockSize { get; }

  public abstract int EncodedLength { get; }

  public abstract PayloadKind Algorithm { get; }

  public abstract string AlgorithmName { get; }

  /// <summary>
  /// Both CopyTo overloads are abstract, so each concrete subclass must supply a ByteBuffer form
  /// and an sbyte-array form that takes explicit source and destination offsets.
  /// </summary>
  public abstract void CopyTo(ByteBuffer source, ByteBuffer destination);

  public abstract void CopyTo(sbyte[] source, int sourceOffset, sbyte[] destination, int destinationOffset);

  /// <summary>
  /// 構築子
  /// </summary>
  protected DigestBase() {
  }
}
