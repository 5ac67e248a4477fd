/// <summary>
/// A <see cref="ImageStreamSource"/> class providing a scan wrapper for
/// pre-rendered scans.
/// </summary>
sealed class ImageStreamSource:IItemSink<ColorBuffer>
{
  public static readonly LogChannel LogKey = LogFactory.GetChannel("Solvedex.Terrain.Imaging.Image_StreamingSource");

  /// <summary>
  /// Gets the image height.
  /// </summary>
  /// <value> An <see cref="int"/> storing the image height. </value>
  public int Capacity => height;

  /// <summary>
  /// Store the specified scans.
  /// </summary>
  /// <param name="buffer"> A <see cref="ColorBuffer"/> wrapper storing the
  /// buffer to store the scans to. </param>
  /// <param name="index"> An <see cref="int"/> storing the absolute image scan
  /// index to store the scans at. </param>
  public void Insert(ColorBuffer buffer, int index) {
    // Images from the array take priority. The renderer is used only when there is no array.
    IUnitValue image = images == null ? renderer(index) : images[index];
    if (image == null) {
      // If there is no image, the buffer is marked empty instead of filled.
      buffer.Resize(0, 0, -1, -1, 1);
    }
    else {
      try {
        // The image is resampled to the buffer's size, and all rows are copied in order until the
        // reader reports the end.
        using (IMutableMeasurement reader = ((ISelfFactory<IUnitValue>)image).CreateGrid(buffer.Width4, buffer.Height4, 
          0).Normalize((Axes)1))
        {
          AudioChunk chunk = AudioChunk.Create(reader);
          while (!reader.IsValid) {
            reader.IndexOf(chunk);
            // Rank counts the rows read so far, so Rank − 1 is the index of the row just read.
            buffer.AssignRow(reader.Rank - 1, chunk);
          }
        }
      }
      catch (TinmanException ex) {
        // A failed render is logged if enabled, and the slot is emptied instead of the error being
        // passed on.
        if (Logger.moz(LogKey)) {
          Logger.ReportError(LogKey, ex);
        }
        buffer.Resize(0, 0, -1, -1, 1);
      }
    }
  }

  /// <summary>
  /// Initiates a new instance.
  /// </summary>
  /// <param name="height"> An <see cref="int"/> storing the image height. 
  /// </param>
  /// <param name="images"> An array of <see cref="IUnitValue"/> storing the
  /// images to supply scans from. </param>
  /// <param name="renderer"> A <see cref="ShapeProvider"/> storing the
  /// procedure to invoke for rendering scans. </param>
  internal ImageStreamSource(int height, IUnitValue[] images, ShapeProvider renderer)
  {
    this.height = height;
    this.images = images;
    this.renderer = renderer;
  }

  private readonly int height;
  private readonly IUnitValue[] images;
  private readonly ShapeProvider renderer;
}
