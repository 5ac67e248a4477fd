/// <summary>
/// Opens at most one stream per image index from a collection of ImageBytes and keeps it for reuse.
/// GetImage returns the cached stream, opens and stores one on the first request, or returns null
/// for an unknown index. Releasing the cache disposes every stream it opened.
/// </summary>
internal sealed class ImageCache : DisposableBase
{
  private IPairCollection<int, ImageBytes> _imageBytes;

  [Borrowed]
  private IDictionaryBase<int, BinaryStream> _streams;

  public BinaryStream GetImage(int index)
  {
    var stream = _streams.GetValueOrDefault(index, null);

    if (stream == null)
    {
      ImageBytes bytes;
      if ((bytes = _imageBytes.GetValueOrDefault(index, null)) == null)
        return null;

      // Later calls for this index get the same stream object, so they see its position as earlier
      // reads left it.
      _streams.SetValue(index, stream = bytes.OpenStream());
    }

    return stream;
  }

  protected override void ReleaseResources()
  {
    if (_streams != null)
    {
      DictionaryDisposer<int, BinaryStream>.DisposeValues(_streams);
      _streams = null;
    }

    _imageBytes = null;

    base.ReleaseResources();
  }

  internal ImageCache(IPairCollection<int, ImageBytes> imageBytes)
    : base(false)
  {
    _imageBytes = imageBytes;
    _streams = new ConfigHashMap<int, BinaryStream>(12);
  }
}
