/*
 * Identifies image bytes either as an in-memory array or as a file path, each with a starting
 * offset, and opens a stream that starts at that offset. Equality compares array content, path and
 * offset. The constructor precomputes a hash over the same values, including every byte, so
 * instances can serve as dictionary keys.
 */
using System;

internal sealed class ImageBytes : IEquatable<ImageBytes>
{
  /// <summary>
  /// A non-null _data means the bytes are in memory, and OpenStream then ignores _path.
  /// </summary>
  private readonly sbyte[] _data;
  private readonly FilePath _path;
  private readonly int _hashCode;
  private readonly long _offset;

  public bool Equals(ImageBytes other)
  {
    if ((object) other == (object) this)
      return true;

    if (other == null)
      return false;

    return ArrayUtil.SequenceEqual(_data, other._data)
      && EqualityHelper<FilePath>.AreEqual(_path, other._path)
      && _offset == other._offset;
  }

  public override int GetHashCode() => _hashCode;

  public ImageBytes Slice(long offset)
  {
    // A zero offset returns this instance; otherwise offsets accumulate, so Slice(10) on an
    // instance at offset 5 yields offset 15.
    if (offset == 0L)
      return this;

    return new ImageBytes(_path, _offset + offset, _data);
  }

  [Configure]
  public BinaryStream OpenStream()
  {
    // The offset is cast to int, so it must lie within the array; the stream runs from the offset
    // to the end of the array.
    if (_data != null)
      return MemoryDataStream.FromBytesRange(_data, (int) _offset, (int) (_data.Length - _offset));

    return (PathExtensions.CreateFile(_path, FileFlags.Read).SkipTo(_offset))
      .ToBufferedStream(65536, true);
  }

  public override string ToString()
  {
    // In-memory images print as their hash in hex rather than as their content.
    if (_data != null)
      return TextBuilder.CreateParser("data:###").Arg(_hashCode & 4294967295L, NumberStyle.HexPadded);

    if (_offset == 0L)
      return _path.ToString();

    return TextBuilder.CreateEncoder("#+#").Arg((object) _path).Arg(_offset, NumberStyle.Default);
  }

  internal ImageBytes(FilePath path, long offset, sbyte[] data)
  {
    _path = path;
    _offset = offset;
    _data = data;

    var hashCode = 938758197;
    hashCode = HashCodeCombiner.CombineObject(path, hashCode);
    hashCode = HashCodeCombiner.CombineLong(offset, hashCode);

    if (data != null)
    {
      hashCode = HashCodeCombiner.MixInt(data.Length, hashCode);

      foreach (var value in data)
        hashCode = HashCodeCombiner.MixInt(value, hashCode);
    }

    _hashCode = hashCode;
  }
}
