/// <summary>
/// Writes an image to a BMP file. Apply writes the file and info headers using the image's Count as
/// columns and Precision as rows. It then pulls rows from the image into an AudioChunk and writes
/// each pixel as blue, green, red and, when the image has the alpha flag, alpha, padding each row
/// to four bytes. Priority2 is saved by ToConfig and also chooses between 8-bit accessors and
/// scaled channel values.
/// </summary>
internal sealed class BmpWriter : ImageWriterBase
{
	private FilePath mPath;

	public override ConfigValue ToConfig()
	{
		return ImageWriterFactory.Instance.Get().BmpSchema.CreateValue().NewInstance().SetPath("path", mPath).SetLong("srgb", Priority2).Resolve(this);
	}

	public override bool IsFinished
	{
		get { return false; }
	}

	public override void Apply(IMutableMeasurement image, IProgress progress = null)
	{
		// The image and the output stream are both added here, so Apply disposes the image it is
		// given as well as the file, even when writing fails.
		DisposableCollection resources = new DisposableCollection();
		try
		{
			bool vectors = Priority2 >= 0;
			bool hasAlpha = (image.Render & RenderFlags2.Alpha) != 0;
			int bytes = hasAlpha ? 4 : 3;
			int columns = image.Count;
			int rows = image.Precision;
			// Bytes needed to round each row up to a multiple of four; for example 5 columns of 3
			// bytes give 15, rounded up to 16, so adjust is 1.
			int adjust = ((bytes * columns + 3) / 4 * 4) - bytes * columns;

			// The 56-byte info header is the 40-byte one plus four 32-bit channel masks; pixel
			// data then starts after the 14-byte file header and the info header.
			int headerLength = hasAlpha ? 56 : 40;
			int imageLength = rows * (columns * bytes + adjust);
			int length = 14 + headerLength + imageLength;
			int offset = length - imageLength;

			resources.Add(image);
			BinaryStream stream;
			resources.Add(stream = PathExtensions.OpenStream(mPath, FileFlags.Create, 64 * 1024));
			AudioChunk source = AudioChunk.Create(image);

			stream.WriteByte((sbyte)'B');
			stream.WriteByte((sbyte)'M');
			stream.WriteInt32(length);
			stream.WriteInt32(0);
			stream.WriteInt32(offset);
			stream.WriteInt32(headerLength);
			stream.WriteInt32(columns);
			// A negative height marks the rows as stored top-down, which matches the order they
			// are read from the image.
			stream.WriteInt32(-rows);
			stream.WriteInt16(1);
			if (hasAlpha)
			{
				stream.WriteInt16(32);
				// Compression 3 tells readers to use the channel masks written below; the 24-bit
				// form writes 0, meaning no compression.
				stream.WriteInt32(3);
			}
			else
			{
				stream.WriteInt16(24);
				stream.WriteInt32(0);
			}
			stream.WriteInt32(imageLength);
			stream.WriteInt32(2835);
			stream.WriteInt32(2835);
			stream.WriteInt32(0);
			stream.WriteInt32(0);
			if (hasAlpha)
			{
				stream.WriteInt32(0x00ff0000);
				stream.WriteInt32(0x0000ff00);
				stream.WriteInt32(0x000000ff);
				stream.WriteInt32(unchecked((int)0xff000000));
			}

			int n = (int)(stream.Position - offset);
			while (n-- > 0)
				stream.WriteByte(0x00);

			while (!image.IsValid)
			{
				image.IndexOf(source);

				for (int i = 0; i < columns; i++)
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
					{
						int alpha = source.Alpha8(i);
						stream.WriteByte((sbyte)alpha);
					}
				}

				/* Add padding to next align. */
				for (int i = 0; i < adjust; i++)
					stream.WriteByte(0x00);

				if (progress != null)
					progress.Advance(columns);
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

	internal BmpWriter(FilePath path)
	{
		mPath = path;
	}
}
