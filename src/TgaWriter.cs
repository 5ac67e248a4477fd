/// <summary>
/// Writes an image to an uncompressed true-color TGA file. Apply writes an 18-byte little-endian
/// header, then reads rows from the image into an AudioChunk and writes each pixel as blue, green,
/// red and optional alpha, with no row padding. Apply disposes both the image and the file when
/// done.
/// </summary>
internal sealed class TgaWriter : ImageWriterBase
{
	private FilePath mPath;

	public override ConfigValue ToConfig()
	{
		return ImageWriterFactory.Instance.Get().TgaSchema.CreateValue().NewInstance().SetPath("path", mPath).SetLong("srgb", Priority2).Resolve(this);
	}

	public override bool IsFinished
	{
		get { return false; }
	}

	public override void Apply(IMutableMeasurement image, IProgress progress = null)
	{
		DisposableCollection resources = new DisposableCollection();
		try
		{
			bool vectors = Priority2 >= 0;
			bool hasAlpha = (image.Render & RenderFlags2.Alpha) != 0;

			resources.Add(image);
			BinaryStream stream;
			resources.Add(stream = PathExtensions.OpenStream(mPath, FileFlags.Create, 64 * 1024));
			stream.ByteOrder = ByteOrder.LittleEndian;

			stream.WriteByte(0);
			stream.WriteByte(0);
			// Image type 2 is uncompressed true-color; the zeros around it leave out the ID field
			// and the color map.
			stream.WriteByte(2);
			stream.WriteByte(0);
			stream.WriteByte(0);
			stream.WriteByte(0);
			stream.WriteByte(0);
			stream.WriteByte(0);
			stream.WriteInt16(0);
			stream.WriteInt16(0);
			// Width and height are cast to short, so only their low 16 bits reach the file.
			stream.WriteInt16((short)image.Count);
			stream.WriteInt16((short)image.Precision);
			stream.WriteByte((sbyte)(hasAlpha ? 32 : 24));
			// Bit 5 (value 32) stores rows top to bottom, the order they are read in; with alpha,
			// the low bits record 8 alpha bits per pixel.
			stream.WriteByte((sbyte)(hasAlpha ? 32 | 8 : 32));

			AudioChunk source = AudioChunk.Create(image);
			while (!image.IsValid)
			{
				image.IndexOf(source);

				for (int columns = image.Count, i = 0; i < columns; i++)
				{
					if (source.IsTransparent(i))
					{
						stream.WriteByte(0x00);
						stream.WriteByte(0x00);
						stream.WriteByte(0x00);
						if (hasAlpha)
							stream.WriteByte(0x00);
						continue;
					}

					int red;
					int green;
					int blue;
					if (vectors)
					{
						red = source.Red8(i);
						green = source.Green8(i);
						blue = source.Blue8(i);
					}
					else
					{
						red = ChannelScale.ScaleTo8Truncated(source.RedValue(i));
						green = ChannelScale.ScaleTo8Truncated(source.GreenValue(i));
						blue = ChannelScale.ScaleTo8Truncated(source.BlueValue(i));
					}
					stream.WriteByte((sbyte)blue);
					stream.WriteByte((sbyte)green);
					stream.WriteByte((sbyte)red);
					if (hasAlpha)
						stream.WriteByte((sbyte)source.Alpha8(i));
				}
			}
			stream.Finish();
		}
		finally
		{
			resources.Dispose();
		}
	}

	protected override void ReleaseResources()
	{
		mPath = null;

		base.ReleaseResources();
	}

	internal TgaWriter(FilePath path)
	{
		mPath = path;
	}
}
