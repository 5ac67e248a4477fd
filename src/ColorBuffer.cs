/*
 * Holds an image as one 64-bit sample per pixel with four 16-bit channels, alpha in the top 16
 * bits, and adds pooled creation, a compressed PXB stream format, drawing, sampling and resizing.
 * Writing runs WriteData into Scan, which splits pixels into byte planes, filters them and
 * range-codes them; reading runs ReadPxb into Decode, which undoes the planes in the same order.
 * The plane layout follows RenderFlags2, taken from CachedFlags or found by DetectFormat scanning
 * every pixel. Drawing methods blend through BlendPixel, which clips to the buffer, while GetPixel
 * and SetPixel index Storage directly. Buffers are rented from a shared pool, and views from
 * CreateView share Storage with their parent.
 */
using System;

// color buffer
internal sealed partial class ColorBuffer : LongSampleBuffer, IScanner, IFactory {
	/// <summary>
	/// Format forced by SetFlags. While it is None, Format calls DetectFormat on every read because
	/// the detected result is not stored here.
	/// </summary>
	internal RenderFlags2 CachedFlags;

	/// <summary>
	/// Binder obtained from the PixelImageModel factory; ToConfig and ExtractEmbeddedData go
	/// through it.
	/// </summary>
	public static IBinder<ColorBuffer> Cache { get {
		return PixelImageModel.Factory.GetInstance();
	} }

	public ConfigValue ToConfig() {
		return Cache.ToValue(this);
	}

	/// <summary>
	/// Per-pixel byte size for the current Format times Width4 × Height4. WriteData uses it plus 8
	/// as its first capacity guess, so reading it can trigger a full DetectFormat scan.
	/// </summary>
	public int ByteSize { get {
		return ErrorFactory.GetByteSize(Format) * Width4 * Height4;
	} }

	public override RenderFlags2 Format { get {
		if (CachedFlags != RenderFlags2.None)
			return CachedFlags;

		return DetectFormat();
	} }

	[Factory]
	public static ColorBuffer Create(int width, int height) {
		// The pool is asked for width × height with 0 as the third argument, and the result is
		// cast, so the pool has to hand out ColorBuffer instances.
		return (ColorBuffer) Pool.GetInstance().Rent(width, height, 0);
	}

	[Factory]
	public static ColorBuffer FromBase85(string text) {
		// Inverse of ToBase85: the text is base85-decoded into a byte stream that FromStream
		// parses as PXB and then disposes.
		using(var reader = MemoryTextStream.FromString(text)) {
			return ColorBuffer.FromStream(Base85Codec.Decode(reader));
		}
	}

	[Factory]
	public static ColorBuffer FromSource(IUnitValue source) {
		return ColorBuffer.FromImage(source.Normalize());
	}

	[Factory]
	public static ColorBuffer FromImage([Borrowed] IMutableMeasurement image) {
		// Size comes from image.Count and image.Precision; the image is only read, not disposed.
		ColorBuffer buffer = ColorBuffer.Create(image.Count, image.Precision);
		RasterExtensions2.ReadAll(buffer, image);
		return buffer;
	}

	[Factory]
	public static ColorBuffer FromFile(FilePath path) {
		return ColorBuffer.FromStream(PathExtensions.OpenStream(path, FileFlags.Sequential, 1 << 16));
	}

	[Factory]
	public static ColorBuffer FromStream([Borrowed] BinaryStream stream) {
		// The stream is disposed when ReadPxb returns or throws, and it serves both as the byte
		// reader and as the error context.
		using(stream) {
			return ColorBuffer.ReadPxb(stream, stream);
		}
	}

	[Factory]
	public static ColorBuffer ReadPxb(ByteReader reader, ErrorContext context = null) {
		// The outer header gives the buffer size. The payload is one Scan block, and Decode
		// rejects an inner block that does not fit inside that size.
		Size2 size = ColorBuffer.ReadPxbHeader(reader, context);
		ColorBuffer buffer = ColorBuffer.Create(size.Width, size.Height);
		int length = (int) ArrayUtil.ReadVarInt(reader);
		// A zero length, or a varint too large for int that casts to a negative value, counts as a
		// corrupt file.
		if(length <= 0)
			throw ColorBuffer.PxbError("ColorBuffer.ReadPXB", context);

		// The temporary payload buffer is released in every case by the finally block.
		ByteBuffer data = ByteBuffer.Allocate(length);
		try {
			reader.ReadFully(data);
			buffer.Decode(data.Flip(), 0, 0);
			return buffer;
		} finally {
			data.Dispose();
		}
	}

	public static sbyte[] ExtractEmbeddedData(ConfigValue config) {
		// Inverse of EmbedData: the config is copied into a fresh config of the Cache model, its
		// "data" string is read and base85-decoded. A null config is stopped by RequireNonNull.
		return IOUtils.FromBase85(ColorBuffer.Cache.Name.NewConfig().CopyFrom(config.RequireNonNull()).GetString("data", false));
	}

	public static RenderFlags2 ReadFlagsFromFile(FilePath path, out Size2 size) {
		// Reads only the format flags and size, without decoding any pixels.
		return ColorBuffer.ReadFlagsFromStream(PathExtensions.OpenStream(path, FileFlags.Sequential, 1 << 16), out size);
	}

	public static RenderFlags2 ReadFlagsFromStream([Borrowed] BinaryStream stream, out Size2 size) {
		using(stream) {
			return ColorBuffer.ReadFlags(stream, out size, stream);
		}
	}

	public static RenderFlags2 ReadFlags(ByteReader reader, out Size2 size, ErrorContext context = null) {
		// Follows the layout that ReadPxb and Decode expect, but only as far as the flag byte. It
		// skips the payload length, the inner 32-bit magic and the inner width and height without
		// checking them, and leaves the reader just past the flag byte.
		size = ColorBuffer.ReadPxbHeader(reader, context);
		ArrayUtil.ReadVarInt(reader);
		reader.ReadInt32();
		ArrayUtil.ReadVarInt(reader);
		ArrayUtil.ReadVarInt(reader);
		return ColorBuffer.DecodeFlags(reader.ReadByte());
	}

	public static ConfigValue EmbedData(sbyte[] data) {
		try {
			// Stores base85 text of the bytes under "data". A ConfigException is reported as
			// impossible and null is returned.
			return PixelImageModel.Factory.GetInstance().Schema.NewConfig().NewInstance().SetString("data", IOUtils.ToBase85(data, 0, data.Length));
		} catch(ConfigException e) {
			TinmanException.ReportImpossible("ColorBuffer.ToConfigEmbedded", e);
			return null;
		}
	}

	public void Decode(ByteBuffer buffer, int x, int y) {
		// Parses one Scan block into the rectangle at (x, y): magic int, varint width and height,
		// a flag byte, then range-coded byte planes in the exact order Scan writes them, alpha
		// first and then color or gray. Each plane is decompressed into the scratch buffer and run
		// through FilterForward before its bytes are merged into one bit field of each sample.
		if(buffer.ReadInt(ByteOrder.BigEndian) != 1222055515)
			throw ColorBuffer.InvalidData("ColorBuffer.BufferDecode");

		int width = (int) ArrayUtil.ReadVarInt(buffer);
		int height = (int) ArrayUtil.ReadVarInt(buffer);
		// The block must be non-empty and must end inside the buffer; for example, x = 10 with a
		// 5-wide block needs ColumnCount of at least 15.
		if(width <= 0 || x + width > ColumnCount || height <= 0 || y + height > RowCount)
			throw ColorBuffer.InvalidData("ColorBuffer.BufferDecode");

		RenderFlags2 flags = ColorBuffer.DecodeFlags(buffer.ReadByte());
		// One width × height scratch plane is reused for every plane; Rewind and Flip reset it
		// each time.
		ByteBuffer plane = ByteBuffer.Allocate(width * height);
		try {
			// Wide blocks keep full 16-bit channels by sending each channel as two byte planes,
			// high byte first, so alpha arrives at shift 56 and then 48.
			if((flags & RenderFlags2.Wide) != 0) {
				if((flags & RenderFlags2.Alpha) != 0) {
					for(int shift = 56; shift >= 48; shift -= 8) {
						// The mask clears only the byte being written, so the two passes together
						// fill all 16 bits without touching the other channels.
						long mask = ~(0xffL << shift);
						plane.Rewind();
						RangeCoder.Decompress(buffer, plane);
						plane.Flip();
						PredictiveFilter.FilterForward(plane, 0, width, height);
						for(int row = 0; row < height; row++) {
							int index = Offset(x, y + row);
							for(int column = 0; column < width; column++) {
								Storage[index] &= mask;
								Storage[index] |= (plane.ReadByte() & 0xffL) << shift;
								index++;
							}
						}
					}
				}

				// Six planes, shifts 40 down to 0, cover the three 16-bit color channels in bits 0
				// to 47.
				if((flags & RenderFlags2.Rgb) != 0) {
					for(int shift = 40; shift >= 0; shift -= 8) {
						long mask = ~(0xffL << shift);
						plane.Rewind();
						RangeCoder.Decompress(buffer, plane);
						plane.Flip();
						PredictiveFilter.FilterForward(plane, 0, width, height);
						for(int row = 0; row < height; row++) {
							int index = Offset(x, y + row);
							for(int column = 0; column < width; column++) {
								Storage[index] &= mask;
								Storage[index] |= (plane.ReadByte() & 0xffL) << shift;
								index++;
							}
						}
					}
				} else if((flags & RenderFlags2.Gray) != 0) {
					// Gray sends one 16-bit value as two planes. Each byte goes into the same byte
					// position of all three color channels, so 0xff00ff00ff shifted by 8 or 0
					// clears that byte in each. For example, 0x12 at shift 8 becomes
					// 0x001200120012 << 8.
					for(int shift = 8; shift >= 0; shift -= 8) {
						long mask = ~(0xff00ff00ffL << shift);
						plane.Rewind();
						RangeCoder.Decompress(buffer, plane);
						plane.Flip();
						PredictiveFilter.FilterForward(plane, 0, width, height);
						for(int row = 0; row < height; row++) {
							int index = Offset(x, y + row);
							for(int column = 0; column < width; column++) {
								long value = plane.ReadByte() & 0xffL;
								value |= (value << 16) | (value << 32);
								Storage[index] &= mask;
								Storage[index] |= value << shift;
								index++;
							}
						}
					}
				}
			} else {
				// Without Wide, each channel is one byte plane widened with Expand8To16. Color
				// bytes also pass through Color.ToLinear, matching the ToGamma that Scan applies.
				if((flags & RenderFlags2.Alpha) != 0) {
					plane.Rewind();
					RangeCoder.Decompress(buffer, plane);
					plane.Flip();
					PredictiveFilter.FilterForward(plane, 0, width, height);
					for(int row = 0; row < height; row++) {
						int index = Offset(x, y + row);
						for(int column = 0; column < width; column++) {
							// Keeps the low 48 color bits and clears the alpha field before the
							// new alpha is ORed in.
							Storage[index] &= 0xffffffffffffL;
							Storage[index] |= (long) ChannelScale.Expand8To16(plane.ReadByte() & 0xff) << 48;
							index++;
						}
					}
				}

				if((flags & RenderFlags2.Rgb) != 0) {
					// Three color planes at shifts 32, 16 and 0; each mask clears one 16-bit
					// channel and keeps the alpha bits.
					for(int shift = 32; shift >= 0; shift -= 16) {
						long mask = ~(0xffffL << shift) | unchecked(0xffff0000L << 32);
						plane.Rewind();
						RangeCoder.Decompress(buffer, plane);
						plane.Flip();
						PredictiveFilter.FilterForward(plane, 0, width, height);
						for(int row = 0; row < height; row++) {
							int index = Offset(x, y + row);
							for(int column = 0; column < width; column++) {
								Storage[index] &= mask;
								Storage[index] |= (long) Color.ToLinear(ChannelScale.Expand8To16(plane.ReadByte() & 0xff)) << shift;
								index++;
							}
						}
					}
				} else if((flags & RenderFlags2.Gray) != 0) {
					// One gray plane: the linear value is copied into all three color channels,
					// and alpha is kept.
					plane.Rewind();
					RangeCoder.Decompress(buffer, plane);
					plane.Flip();
					PredictiveFilter.FilterForward(plane, 0, width, height);
					for(int row = 0; row < height; row++) {
						int index = Offset(x, y + row);
						for(int column = 0; column < width; column++) {
							int value = Color.ToLinear(ChannelScale.Expand8To16(plane.ReadByte() & 0xff));
							Storage[index] &= unchecked((long) 0xffff000000000000L);
							Storage[index] |= (long) value << 32 | (long) value << 16 | value;
							index++;
						}
					}
				}
			}

			// A block without an alpha plane marks every decoded pixel as fully opaque by setting
			// all 16 alpha bits.
			if((flags & RenderFlags2.Alpha) == 0) {
				for(int row = 0; row < height; row++) {
					int index = Offset(x, y + row);
					for(int column = 0; column < width; column++) {
						Storage[index++] |= unchecked((long) 0xffff000000000000L);
					}
				}
			}
			
			// A block with neither color nor gray planes clears the color channels and keeps
			// alpha. DetectFormat produces this for an image whose pixels are all black but some
			// are translucent.
			if((flags & (RenderFlags2.Rgb | RenderFlags2.Gray)) == 0) {
				for(int row = 0; row < height; row++) {
					int index = Offset(x, y + row);
					for(int column = 0; column < width; column++) {
						Storage[index++] &= unchecked((long) 0xffff000000000000L);
					}
				}
			}
		} finally {
			plane.Dispose();
		}
	}

	/// <summary>
	/// Encodes the rectangle at (x, y) as one block that Decode reads. Its flag byte uses Alpha 1,
	/// Rgb 2, Gray 4 and Wide 8. The running size comes back from RangeCoder.CompressWithOffset;
	/// WriteData reads a negative result as -1 minus the bytes needed, then allocates that many and
	/// scans again.
	/// </summary>
	public int Scan(ByteBuffer output, int x, int y, int width, int height) {
		RenderFlags2 flags = Format;
		// The header is 5 fixed bytes (the 4-byte magic and the flag byte) plus the two varint
		// lengths.
		int size = 5 + ArrayUtil.VarIntSize(width) + ArrayUtil.VarIntSize(height);
		if(output.Remaining < size) {
			// When there is no room for the header, nothing is written and the size switches to
			// the negative form, e.g. a 7-byte header becomes -8. The planes below are still
			// passed to the coder with that value.
			size = -1 - size;
		} else {
			output.WriteInt(1222055515, ByteOrder.BigEndian);
			ArrayUtil.WriteVarInt(output, width);
			ArrayUtil.WriteVarInt(output, height);
			output.PutByte((sbyte)(((flags & RenderFlags2.Alpha) != 0x0 ? 1 : 0)
				| ((flags & RenderFlags2.Rgb) != 0x0 ? 2 : 0)
				| ((flags & RenderFlags2.Gray) != 0x0 ? 4 : 0)
				| ((flags & RenderFlags2.Wide) != 0x0 ? 8 : 0)
			));
		}
		

		// Scratch plane of width × height bytes, refilled for each channel from the start.
		ByteBuffer plane = ByteBuffer.Allocate(width * height);
		try {
			if((flags & RenderFlags2.Wide) != 0) {
				if((flags & RenderFlags2.Alpha) != 0) {
					for(int shift = 56; shift >= 48; shift -= 8) {
						plane.Rewind();
						for(int row = 0; row < height; row++) {
							int index = Offset(x, y + row);
							for(int column = 0; column < width; column++) {
								// The narrowing cast keeps only the byte at the current shift.
								plane.PutByte((sbyte) (Storage[index++] >> shift));
							}
						}

						// Filtering happens before compression, and Decode applies FilterForward
						// after decompression, so the pair and the plane order must stay in step
						// with Decode.
						PredictiveFilter.FilterInverse(plane, 0, width, height);
						size = RangeCoder.CompressWithOffset(plane.Rewind(), output, size);
					}
				}

				if((flags & RenderFlags2.Rgb) != 0) {
					for(int shift = 40; shift >= 0; shift -= 8) {
						plane.Rewind();
						for(int row = 0; row < height; row++) {
							int index = Offset(x, y + row);
							for(int column = 0; column < width; column++) {
								plane.PutByte((sbyte) (Storage[index++] >> shift));
							}
						}

						PredictiveFilter.FilterInverse(plane, 0, width, height);
						size = RangeCoder.CompressWithOffset(plane.Rewind(), output, size);
					}
				} else if((flags & RenderFlags2.Gray) != 0) {
					for(int shift = 8; shift >= 0; shift -= 8) {
						plane.Rewind();
						for(int row = 0; row < height; row++) {
							int index = Offset(x, y + row);
							for(int column = 0; column < width; column++) {
								// Gray wide data sends the 16-bit luma as a high-byte plane
								// followed by a low-byte plane.
								plane.PutByte((sbyte) (PackedColor.ToLuma(Storage[index++]) >> shift));
							}
						}

						PredictiveFilter.FilterInverse(plane, 0, width, height);
						size = RangeCoder.CompressWithOffset(plane.Rewind(), output, size);
					}
				}
			} else {
				if((flags & RenderFlags2.Alpha) != 0) {
					plane.Rewind();
					for(int row = 0; row < height; row++) {
						int index = Offset(x, y + row);
						for(int column = 0; column < width; column++) {
							// Alpha is reduced to 8 bits here; Decode widens it back with
							// Expand8To16.
							plane.PutByte((sbyte) PackedColor.GetAlpha8(Storage[index++]));
						}
					}

					PredictiveFilter.FilterInverse(plane, 0, width, height);
					size = RangeCoder.CompressWithOffset(plane.Rewind(), output, size);
				}

				if((flags & RenderFlags2.Rgb) != 0) {
					for(int shift = 32; shift >= 0; shift -= 16) {
						plane.Rewind();
						for(int row = 0; row < height; row++) {
							int index = Offset(x, y + row);
							for(int column = 0; column < width; column++) {
								// Each linear 16-bit channel is turned into gamma and truncated to
								// a byte; Decode applies Expand8To16 and then ToLinear to reverse
								// it.
								plane.PutByte((sbyte) ChannelScale.ScaleTo8Truncated(Color.ToGamma((int) (Storage[index++] >> shift & 0xffffL))));
							}
						}

						PredictiveFilter.FilterInverse(plane, 0, width, height);
						size = RangeCoder.CompressWithOffset(plane.Rewind(), output, size);
					}
				} else if((flags & RenderFlags2.Gray) != 0) {
					plane.Rewind();
					for(int row = 0; row < height; row++) {
						int index = Offset(x, y + row);
						for(int column = 0; column < width; column++) {
							// The single gray plane is the 8-bit luma of each pixel.
							plane.PutByte((sbyte) PackedColor.ToLuma8(Storage[index++]));
						}
					}

					PredictiveFilter.FilterInverse(plane, 0, width, height);
					size = RangeCoder.CompressWithOffset(plane.Rewind(), output, size);
				}
			}
		} finally {
			plane.Dispose();
		}

		return size;
	}

	[HotPath]
	public long SampleBilinear(double x, double y) {
		int row, rowWeight;
		int column, columnWeight;

		if((x = x - 0.5) <= 0.0) {
			column = 0;
			columnWeight = 0;
		} else if(x >= ColumnCount - 1) {
			// Past the last center the last pair is used, with the full weight of 256 on its right
			// pixel.
			column = ColumnCount - 2;
			columnWeight = 1 << 8;
		} else {
			column = (int) x;
			// Example: x = 10.75 becomes 10.25, giving column 10 and columnWeight (0.25 × 256 +
			// 0.5) = 64.
			columnWeight = (int) ((x - column) * (1 << 8) + 0.5);
		}

		if((y = y - 0.5) <= 0.0) {
			row = 0;
			rowWeight = 0;
		} else if(y >= RowCount - 1) {
			row = RowCount - 2;
			rowWeight = 1 << 8;
		} else {
			row = (int) y;
			rowWeight = (int) ((y - row) * (1 << 8) + 0.5);
		}

		// StrideBytes is used as the element distance between rows; the neighbors are read as
		// top-left, top-right, bottom-right and then bottom-left.
		int index = StartOffset + row * StrideBytes + column;
		long topLeft = Storage[index];
		long topRight = Storage[++index];
		long bottomRight = Storage[index += StrideBytes];
		long bottomLeft = Storage[--index];
		// Turns the two 0 to 256 weights into four weights that sum to 65536: rest =
		// (256−cw)(256−rw), columnWeight = cw(256−rw), rowWeight = rw(256−cw), both = cw·rw. With
		// cw = 64 and rw = 0, rest is 49152 and columnWeight is 16384.
		int both = columnWeight * rowWeight;
		rowWeight *= (1 << 8);
		columnWeight *= (1 << 8);
		int rest = (1 << 16) - rowWeight - columnWeight + both;
		columnWeight -= both;
		rowWeight -= both;

		// Channels are blended two at a time. The mask 0xffff0000ffff isolates two 16-bit channels
		// 32 bits apart, and each weighted sum (at most 65535 × 65536) stays inside its own 32-bit
		// lane. The first half handles the channels at bits 0 and 32 and shifts back down; the
		// second half pre-shifts by 16, and its sums land in place under the high mask.
		return (topLeft & 0xffff0000ffffL) * rest
			+ (topRight & 0xffff0000ffffL) * columnWeight
			+ (bottomLeft & 0xffff0000ffffL) * rowWeight
			+ (bottomRight & 0xffff0000ffffL) * both >> 16 & 0xffff0000ffffL
			| (topLeft >> 16 & 0xffff0000ffffL) * rest
			+ (topRight >> 16 & 0xffff0000ffffL) * columnWeight
			+ (bottomLeft >> 16 & 0xffff0000ffffL) * rowWeight
			+ (bottomRight >> 16 & 0xffff0000ffffL) * both & unchecked((long) 0xffff0000ffff0000L);
	}

	/// <summary>
	/// Writes mode(first pixel, second pixel) into this buffer at each position, with separate
	/// origins for both sources and the target. A negative width or height means the largest size
	/// the three buffers allow from the target origin, without accounting for the source offsets. A
	/// mode not listed writes nothing.
	/// </summary>
	public void Composite(ColorBuffer first, ColorBuffer second, ColorOperation mode, int x = 0, int y = 0, int firstX = 0, int firstY = 0, int secondX = 0, int secondY = 0, int width = -1, int height = -1) {
		if(width < 0)
			width = MathUtil.Min(first.Width4, second.Width4, Width4 - x);
		if(width <= 0)
			return;
		if(height < 0)
			height = MathUtil.Min(first.Height4, second.Height4, Height4 - y);
		if(height <= 0)
			return;

		for(int row = 0; row < height; row++) {
			int firstIndex = first.Offset(firstX, firstY + row);
			int secondIndex = second.Offset(secondX, secondY + row);
			int index = Offset(x, y + row);
			switch(mode) {
				case ColorOperation.Add:
					for(int column = 0; column < width; column++) {
						Storage[index + column] = PackedColor.AddChannels(first.Storage[firstIndex + column], second.Storage[secondIndex + column]);
					}

					break;
				case ColorOperation.Subtract:
					for(int column = 0; column < width; column++) {
						Storage[index + column] = PackedColor.SubtractSaturated(first.Storage[firstIndex + column], second.Storage[secondIndex + column]);
					}

					break;
				case ColorOperation.Multiply:
					for(int column = 0; column < width; column++) {
						Storage[index + column] = PackedColor.Multiply(first.Storage[firstIndex + column], second.Storage[secondIndex + column]);
					}

					break;
				case ColorOperation.Blend:
					for(int column = 0; column < width; column++) {
						Storage[index + column] = PackedColor.Blend(first.Storage[firstIndex + column], second.Storage[secondIndex + column]);
					}

					break;
			}
		}
	}

	public override void MarkDirty() {
		base.MarkDirty();
		// After the base handling, this buffer is handed back to the pool that Create rents from.
		ColorBuffer.Pool.GetInstance().Return(this);
	}

	/// <summary>
	/// Halves the buffer into target by combining each 2×2 block with the chosen filter. A new
	/// target is (n + 1) &gt;&gt; 1 per axis when roundUp, otherwise n &gt;&gt; 1, and at least 1,
	/// so width 5 gives 3 or 2. The source is cut to twice the target size, and an odd last column
	/// or row is paired with itself.
	/// </summary>
	public ColorBuffer Downsample(ColorBuffer target = null, PlanTier filter = PlanTier.Average, bool roundUp = true) {
		int width = ColumnCount, height = RowCount;
		if(target == null) {
			int extra = roundUp ? 1 : 0;
			target = ColorBuffer.Create(MathUtil.Max(1, width + extra >> 1), MathUtil.Max(1, height + extra >> 1));
		}

		width = MathUtil.Min(width, target.Width4 * 2);
		height = MathUtil.Min(height, target.Height4 * 2);
		bool evenWidth = (width & 1) == 0, evenHeight = (height & 1) == 0;
		long[] samples = target.Samples;
		// row steps over the lower row of each pair (1, 3, 5 and so on), and upper is one stride
		// above it.
		int row = -1;
		while((row += 2) < height) {
			int lower = Offset(row), upper = lower - StrideBytes;
			int output = target.Offset(row >> 1);
			int column = -1;
			switch(filter) {
				case PlanTier.Average:
					while((column += 2) < width) {
						long topLeft = Storage[upper++], topRight = Storage[upper++], bottomLeft = Storage[lower++], bottomRight = Storage[lower++];
						samples[output++] = ColorBuffer.Average(topLeft, topRight, bottomLeft, bottomRight);
					}
					break;
				case PlanTier.Maximum:
					while((column += 2) < width) {
						long topLeft = Storage[upper++], topRight = Storage[upper++], bottomLeft = Storage[lower++], bottomRight = Storage[lower++];
						samples[output++] = ColorBuffer.Maximum(topLeft, topRight, bottomLeft, bottomRight);
					}
					break;
				case PlanTier.Minimum:
					while((column += 2) < width) {
						long topLeft = Storage[upper++], topRight = Storage[upper++], bottomLeft = Storage[lower++], bottomRight = Storage[lower++];
						samples[output++] = ColorBuffer.Minimum(topLeft, topRight, bottomLeft, bottomRight);
					}
					break;
				default:
					// An unknown filter is reported, this output row is left unwritten, and the
					// loop goes on.
					TinmanException.ReportUnknownItem("ColorBuffer.Downsample", "DownsampleFilter", (int) filter);
					break;
			}

			// After the pairs, upper and lower point at the odd last column, which is combined as
			// Average(top, top, bottom, bottom) and similarly for the other filters.
			if(!evenWidth) {
				long top = Storage[upper], bottom = Storage[lower];
				switch(filter) {
					case PlanTier.Average:
						samples[output] = ColorBuffer.Average(top, top, bottom, bottom);
						break;
					case PlanTier.Maximum:
						samples[output] = ColorBuffer.Maximum(top, top, bottom, bottom);
						break;
					case PlanTier.Minimum:
						samples[output] = ColorBuffer.Minimum(top, top, bottom, bottom);
						break;
					default:
						TinmanException.ReportUnknownItem("ColorBuffer.Downsample", "DownsampleFilter", (int) filter);
						break;
				}
			}
		}

		if(evenHeight) {
			return target;
		}

		// The loop ends with row equal to the odd height, so row − 1 is the last source row and
		// row >> 1 is its output row. For example, height 5 reads source row 4 into output row 2.
		int last = Offset(row - 1);
		int lastOutput = target.Offset(row >> 1);
		int lastColumn = -1;
		switch(filter) {
			case PlanTier.Average:
				while((lastColumn += 2) < width) {
					long left = Storage[last++], right = Storage[last++];
					samples[lastOutput++] = ColorBuffer.Average(left, left, right, right);
				}
				break;
			case PlanTier.Maximum:
				while((lastColumn += 2) < width) {
					long left = Storage[last++], right = Storage[last++];
					samples[lastOutput++] = ColorBuffer.Maximum(left, left, right, right);
				}
				break;
			case PlanTier.Minimum:
				while((lastColumn += 2) < width) {
					long left = Storage[last++], right = Storage[last++];
					samples[lastOutput++] = ColorBuffer.Minimum(left, left, right, right);
				}
				break;
			default:
				TinmanException.ReportUnknownItem("ColorBuffer.Downsample", "DownsampleFilter", (int) filter);
				break;
		}

		if(evenWidth) {
			return target;
		}

		// With odd width and odd height, the bottom-right source pixel is copied without
		// filtering.
		samples[lastOutput] = Storage[last];
		return target;
	}

	/// <summary>
	/// Blends color over the rectangle after clipping it to the buffer. A negative x or y shrinks
	/// the size by the overhang, and each row ends by advancing StrideBytes − width to the next
	/// row's start.
	/// </summary>
	public void FillRect(int x, int y, int width, int height, long color) {
		if(x < 0) {
			width += x;
			x = 0;
		}

		if(y < 0) {
			height += y;
			y = 0;
		}

		if(x + width >= ColumnCount) {
			width = ColumnCount - x;
		}

		if(y + height >= RowCount) {
			height = RowCount - y;
		}

		if(width <= 0 || height <= 0) {
			return;
		}

		int index = Offset(x, y);
		while(height-- > 0) {
			for(int column = 0; column < width; column++) {
				this.BlendAt(index++, color);
			}

			index += StrideBytes - width;
		}
	}

	public void DrawChar(char character, int x, int y, long foreground, long background = 0L) {
		// Draws one 9×16 cell. The character's Cp437 code times two selects two longs, the top
		// eight lines and then the bottom eight, and each line is one byte read from the most
		// significant bit.
		int glyph = SingleByteEncoding.Cp437.ToCode(character) << 1;
		// Codes 192 to 223 (glyph indexes 384 to 446) repeat column 7 into column 8; other codes
		// give column 8 the background.
		bool extend = glyph >= 384 && glyph <= 446;
		for(int half = 0; half < 2; half++) {
			long bits = ColorBuffer.Glyphs[glyph | half];
			for(int line = 0; line < 8; line++) {
				for(int column = 0; column < 7; column++) {
					// The first seven bits of a line give columns 0 to 6, and the eighth bit
					// decides columns 7 and 8.
					this.BlendPixel(x + column, y, (bits & long.MinValue) == 0L ? background : foreground);
					bits <<= 1;
				}

				if((bits & long.MinValue) == 0L) {
					this.BlendPixel(x + 7, y, background);
					this.BlendPixel(x + 8, y, background);
				} else {
					this.BlendPixel(x + 7, y, foreground);
					this.BlendPixel(x + 8, y, extend ? foreground : background);
				}

				bits <<= 1;
				y++;
			}
		}
	}

	/** https://en.wikipedia.org/wiki/Bresenham's_line_algorithm */
	public void DrawLine(int x0, int y0, int x1, int y1, long color) {
		int dx, dy, stepX;
		if((dx = x1 - x0) < 0) {
			dx = -dx;
			stepX = -1;
		} else {
			stepX = 1;
		}

		int stepY;
		if((dy = y1 - y0) < 0) {
			dy = -dy;
			stepY = -1;
		} else {
			stepY = 1;
		}

		this.BlendPixel(x0, y0, color);
		int steps, error;
		if(dx > dy) {
			// The starting error is one higher when stepping toward negative x. From (0,0) to
			// (4,2) the pixels after the start are (1,0), (2,1), (3,1), (4,2); with the bias, the
			// first step already moves in y.
			error = (1 - stepX >> 1) - (steps = dx);
			dx <<= 1;
			dy <<= 1;
			while(steps-- > 0) {
				if((error += dy) > 0) {
					error -= dx;
					y0 += stepY;
				}

				x0 += stepX;
				this.BlendPixel(x0, y0, color);
			}
		} else {
			error = (1 - stepY >> 1) - (steps = dy);
			dx <<= 1;
			dy <<= 1;
			while(steps-- > 0) {
				if((error += dx) > 0) {
					error -= dy;
					x0 += stepX;
				}
				y0 += stepY;
				this.BlendPixel(x0, y0, color);
			}
		}
	}

	public void PlotPixel(int x, int y, long color) {
		// Blends color at one pixel, ignoring coordinates outside the buffer.
		this.BlendPixel(x, y, color);
	}

	/// <summary>
	/// Outlines the rectangle from (x, y) to (x + width − 1, y + height − 1). It returns early when
	/// the rectangle lies wholly past the buffer, and the side columns skip the top and bottom
	/// rows, which the horizontal pass already drew.
	/// </summary>
	public void DrawRect(int x, int y, int width, int height, long color) {
		if(width <= 0 || height <= 0)
			return;
		if(x >= ColumnCount || y >= RowCount)
			return;

		int right = x + width - 1;
		int bottom = y + height - 1;
		if(right < 0 || bottom < 0)
			return;

		for(int column = x; column <= right; column++) {
			this.BlendPixel(column, y, color);
			this.BlendPixel(column, bottom, color);
		}

		for(int row = y + 1; row < bottom; row++) {
			this.BlendPixel(x, row, color);
			this.BlendPixel(right, row, color);
		}
	}

	// brute force outlining
	public void DrawText(string text, int x, int y, long foreground, long background = 0L, long outline = 0L) {
		// Draws one line of text with a 9-pixel advance per character; there is no line breaking.
		if(text == null)
			return;
		// A visible outline is drawn first as eight copies shifted one pixel in every direction,
		// with background 0 and no outline, so the main text and its background are blended over
		// it.
		if(!PackedColor.IsTransparent(outline)) {
			for(int dy = -1; dy <= 1; dy++) {
				for(int dx = -1; dx <= 1; dx++) {
					if(dx != 0 || dy != 0) {
						this.DrawText(text, x + dx, y + dy, outline, 0L);
					}
				}
			}
		}

		string characters = text;
		for(int index = 0; index < characters.Length; index++) {
			char character = characters[index];
			this.DrawChar(character, x, y, foreground, background);
			x += 9;
		}
	}

	[HotPath]
	public long GetPixel(int x, int y) {
		// Raw read with no bounds check; an x past the row end reads the next row's storage.
		return Storage[StartOffset + y * StrideBytes + x];
	}

	/// <summary>
	/// True when any pixel in the rectangle has 16-bit alpha in [minAlpha, maxAlpha]. The defaults
	/// find any pixel that is not fully opaque, and an empty rectangle gives false.
	/// </summary>
	public bool HasPixelsInRange(int x, int y, int width, int height, int minAlpha = 0, int maxAlpha = 0xfffe) {
		for(int row = 0; row < height; row++) {
			int index = Offset(x, y + row);
			for(int column = 0; column < width; column++) {
				int alpha = PackedColor.GetAlpha16(Storage[index + column]);
				if(alpha >= minAlpha && alpha <= maxAlpha) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Returns this same buffer when the size already matches. Otherwise it returns a new pooled
	/// buffer filled with background, with this buffer's pixels copied in.
	/// </summary>
	public ColorBuffer ResizeCanvas(int width, int height, long background = 0L) {
		if(width == ColumnCount && height == RowCount)
			return this;

		ColorBuffer result = ColorBuffer.Create(width, height);
		result.FillValue(background, 0, 0, -1, -1, 1);
		this.CopyTo(result, 0, 0, -1, -1, 0, 0, 1, 1, ErrorCode.None);
		return result;
	}

	/// <summary>
	/// Same as ResizeCanvas, but the new area repeats the edge pixels instead of a background
	/// color.
	/// </summary>
	public ColorBuffer ExtendCanvas(int width, int height) {
		if(width == ColumnCount && height == RowCount)
			return this;

		ColorBuffer result = ColorBuffer.Create(width, height);
		this.CopyTo(result, 0, 0, -1, -1, 0, 0, 1, 1, ErrorCode.None);
		// Each new column is copied from the last original column down the original height; the
		// new rows then copy the last original row across the full new width, which fills the
		// corner too.
		for(int column = ColumnCount; column < width; column++) {
			result.CopyTo(result, column, 0, 1, RowCount, ColumnCount - 1, 0, 1, 1, ErrorCode.None);
		}
		for(int row = RowCount; row < height; row++) {
			result.CopyTo(result, 0, row, width, 1, 0, RowCount - 1, 1, 1, ErrorCode.None);
		}

		return result;
	}

	/// <summary>
	/// Resampling goes through a raster cursor grid with centered alignment. An ArchiveIoException
	/// is reported as impossible and null is returned.
	/// </summary>
	public ColorBuffer Scale(int width, int height) {
		if(width == ColumnCount && height == RowCount)
			return this;

		try {
			return ColorBuffer.FromImage(((ISelfFactory<IMutableMeasurement>) RasterExtensions2.OpenCursor(this)).CreateGrid(width, height, Alignment2.Center));
		} catch(ArchiveIoException e) {
			TinmanException.ReportImpossible("ColorBuffer.Scale", e);
			return null;
		}
	}

	/// <summary>
	/// Fills one row from chunk. With the default mapping, packed samples are copied as they are;
	/// otherwise chunk.Values holds four ints per pixel (red, green, blue, alpha), each mapped to 0
	/// to 65535 by MapToChannel.
	/// </summary>
	public override void AssignRow(int row, AudioChunk chunk) {
		int index = Offset(row);
		if(ColorMap.Equals(ColorBuffer.DefaultRange)) {
			for(int column = 0; column < ColumnCount; column++) {
				Storage[index++] = chunk.GetSample(column, 0L);
			}
		} else {
			int value = 0;
			for(int column = 0; column < ColumnCount; column++) {
				int red = MapToChannel(chunk.Values[value++]);
				int green = MapToChannel(chunk.Values[value++]);
				int blue = MapToChannel(chunk.Values[value++]);
				int alpha = MapToChannel(chunk.Values[value++]);
				Storage[index++] = PackedColor.FromChannels(red, green, blue, alpha);
			}
		}
	}

	/// <summary>
	/// Reverse of AssignRow: writes this row into chunk, either as packed samples or as four mapped
	/// ints per pixel.
	/// </summary>
	public override void ReplaceItem(int row, AudioChunk chunk) {
		int index = Offset(row);
		if(ColorMap.Equals(ColorBuffer.DefaultRange)) {
			for(int column = 0; column < ColumnCount; column++) {
				chunk.SetSample(column, Storage[index++]);
			}
		} else {
			int value = 0;
			for(int column = 0; column < ColumnCount; column++) {
				long color = Storage[index++];
				chunk.Values[value++] = this.MapFromChannel(PackedColor.GetRed16(color));
				chunk.Values[value++] = this.MapFromChannel(PackedColor.GetGreen16(color));
				chunk.Values[value++] = this.MapFromChannel(PackedColor.GetBlue16(color));
				chunk.Values[value++] = this.MapFromChannel(PackedColor.GetAlpha16(color));
			}
		}
	}

	/// <summary>
	/// Raw write with no blending and no bounds check.
	/// </summary>
	public void SetPixel(int x, int y, long color) {
		Storage[StartOffset + y * StrideBytes + x] = color;
	}

	/// <summary>
	/// Forces the format that Scan uses. Bits other than the four format flags are dropped, and
	/// None restores detection by DetectFormat.
	/// </summary>
	public void SetFlags(RenderFlags2 flags = RenderFlags2.None) {
		CachedFlags = flags & (RenderFlags2.Wide | RenderFlags2.Alpha | RenderFlags2.Rgb | RenderFlags2.Gray);
	}

	/// <summary>
	/// Produces text that FromBase85 reads back. An ArchiveIoException is reported as impossible
	/// and null is returned.
	/// </summary>
	public string ToBase85() {
		try {
			using(var text = new MemoryTextStream(1024)) {
				this.WriteStream(Base85Codec.Encode(text.Clone(), 0, FormatOptions.Compact));
				return text.SwitchToRead().ReadToEnd();
			}
		} catch(ArchiveIoException e) {
			TinmanException.ReportImpossible("ColorBuffer.ToBase85", e);
			return null;
		}
	}

	/// <summary>
	/// Finds the smallest rectangle outside which everything is background or transparent: first
	/// columns from the left and right, then rows from the top and bottom. The bounds are inclusive
	/// corners, and an image that is entirely background yields Rect.Empty and null.
	/// </summary>
	public ColorBuffer TrimBorders(out Rect bounds, long background = 0) {
		int left, right, top, bottom;
		// Each candidate column is checked over the whole height, since top is still 0 here.
		for(left = 0, right = ColumnCount - 1, top = 0, bottom = RowCount - 1; left <= right && this.IsUniformLine(Offset(left, top), StrideBytes, RowCount - top, background); left++)
			;
		for(; left <= right && this.IsUniformLine(Offset(right, top), StrideBytes, RowCount - top, background); right--)
			;
		if(left > right) {
			bounds = Rect.Empty;
			return null;
		}

		// Rows are checked from left to the row end; the columns past right are already known to
		// be uniform.
		for(; top <= bottom && this.IsUniformLine(Offset(left, top), 1, ColumnCount - left, background); top++)
			;
		for(; top <= bottom && this.IsUniformLine(Offset(left, bottom), 1, ColumnCount - left, background); bottom--)
			;

		bounds = Rect.FromCorners(left, top, right, bottom);
		return (ColorBuffer) Crop(left, top, right - left + 1, bottom - top + 1);
	}

	public void SaveImage(FilePath path) {
		// The writer made by the default image writer is disposed whether or not writing succeeds.
		IApplicable writer = ImageDefaults.Writer.Apply(path);
		try {
			writer.Apply(RasterExtensions2.OpenCursor(this), null);
		} finally {
			writer.Dispose();
		}
	}

	public void WriteFile(FilePath path) {
		// Opens the file for sequential writing; WriteStream disposes the stream when done.
		this.WriteStream(PathExtensions.OpenStream(path, FileFlags.Write | FileFlags.Update | FileFlags.Sequential, 1 << 16));
	}

	public void WriteStream([Borrowed] BinaryStream stream) {
		// Disposes the borrowed stream after writing and flushing.
		using(stream) {
			this.WriteData(stream);
			stream.Flush();
		}
	}

	/// <summary>
	/// Writes the layout that ReadPxb reads: 64-bit magic, varint version 1, varint width and
	/// height, varint payload length, then one Scan block covering the whole image.
	/// </summary>
	public void WriteData(ISerializableStream stream) {
		stream.WriteInt64(727905341837693065L);
		ArrayUtil.WriteVarInt(stream, 1);
		ArrayUtil.WriteVarInt(stream, ColumnCount);
		ArrayUtil.WriteVarInt(stream, RowCount);
		ByteBuffer data = ByteBuffer.Allocate(this.ByteSize + 8);
		try {
			int size = this.Scan(data, 0, 0, ColumnCount, RowCount);
			// A negative size means the first guess was too small; the buffer is replaced with
			// exactly −1 − size bytes and the image is scanned again.
			if(size < 0) {
				data.Dispose();
				data = ByteBuffer.Allocate(-1 - size);
				this.Scan(data, 0, 0, ColumnCount, RowCount);
			}

			data.Flip();
			ArrayUtil.WriteVarInt(stream, data.Remaining);
			stream.Write(data);
		} finally {
			data.Dispose();
		}
	}

	protected override bool RangeEquals(long[] first, int firstIndex, long[] second, int secondIndex, int count) {
		// Exact comparison of packed values over count elements.
		while(count-- > 0) {
			long left = first[firstIndex], right = second[secondIndex];
			if(left != right) {
				return false;
			}

			firstIndex++;
			secondIndex++;
		}

		return true;
	}

	protected override long InterpolateSample(long p0, long p1, long p2, long p3, int fraction, bool spline) {
		// Picks spline or cubic interpolation of four packed samples at the given fraction.
		return !spline ? InterpolationFilters.CubicInterpolate(p0, p1, p2, p3, fraction) : InterpolationFilters.SplineInterpolate(p0, p1, p2, p3, fraction);
	}

	protected internal override long FilterSample(int index, int fractionX, int fractionY, bool spline) {
		// 2D filtering that uses 1 as the column step and StrideBytes as the row step in Storage.
		return !spline ? InterpolationFilters.CubicInterpolate(Storage, index, 1, StrideBytes, fractionX, fractionY) : InterpolationFilters.SplineInterpolate(Storage, index, 1, StrideBytes, fractionX, fractionY);
	}

	protected override SampleBuffer<long> CreateBuffer(int width, int height) {
		return Create(width, height);
	}

	protected override SampleBuffer<long> CreateView(int column, int row, int width, int height) {
		// The view shares Storage. The object initializer runs after the constructor, so it
		// replaces the default ColorMap with the parent's, while CachedFlags starts as None.
		return new ColorBuffer(column, row, width, height, Storage) { ColorMap = ColorMap };
	}

	internal ColorBuffer(int column, int row, int width, int height, long[] storage) : base(column, row, width, height, 1, storage) {
		CachedFlags = RenderFlags2.None;
		ColorMap = ColorBuffer.DefaultRange;
	}

	private static ArchiveIoException InvalidData(string source) {
		return ArchiveIoException.ForDataFormat(source, "ColorBuffer", null);
	}

	private static RenderFlags2 DecodeFlags(int bits) {
		// Inverse of the flag byte that Scan writes; bits above the lowest four are ignored.
		return ((bits & 0x1) != 0 ? RenderFlags2.Alpha : 0)
			| ((bits & 0x2) != 0 ? RenderFlags2.Rgb : 0)
			| ((bits & 0x4) != 0 ? RenderFlags2.Gray : 0)
			| ((bits & 0x8) != 0 ? RenderFlags2.Wide : 0);
	}

	[HotPath]
	private static long Average(long first, long second, long third, long fourth) {
		long result = (first & 0xffffL) + (second & 0xffffL) + (third & 0xffffL) + (fourth & 0xffffL) + 2 >> 2;
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		result |= (first & 0xffffL) + (second & 0xffffL) + (third & 0xffffL) + (fourth & 0xffffL) + 2 >> 2 << 16;
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		result |= (first & 0xffffL) + (second & 0xffffL) + (third & 0xffffL) + (fourth & 0xffffL) + 2 >> 2 << 32;
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		return result | (first & 0xffffL) + (second & 0xffffL) + (third & 0xffffL) + (fourth & 0xffffL) + 2 >> 2 << 48;
	}

	[HotPath]
	private static long Minimum(long first, long second, long third, long fourth) {
		long result = MathUtil.Min(MathUtil.Min(first & 0xffffL, second & 0xffffL), MathUtil.Min(third & 0xffffL, fourth & 0xffffL));
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		result |= MathUtil.Min(MathUtil.Min(first & 0xffffL, second & 0xffffL), MathUtil.Min(third & 0xffffL, fourth & 0xffffL)) << 16;
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		result |= MathUtil.Min(MathUtil.Min(first & 0xffffL, second & 0xffffL), MathUtil.Min(third & 0xffffL, fourth & 0xffffL)) << 32;
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		return result | MathUtil.Min(MathUtil.Min(first & 0xffffL, second & 0xffffL), MathUtil.Min(third & 0xffffL, fourth & 0xffffL)) << 48;
	}

	[HotPath]
	private static long Maximum(long first, long second, long third, long fourth) {
		long result = MathUtil.Max(MathUtil.Max(first & 0xffffL, second & 0xffffL), MathUtil.Max(third & 0xffffL, fourth & 0xffffL));
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		result |= MathUtil.Max(MathUtil.Max(first & 0xffffL, second & 0xffffL), MathUtil.Max(third & 0xffffL, fourth & 0xffffL)) << 16;
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		result |= MathUtil.Max(MathUtil.Max(first & 0xffffL, second & 0xffffL), MathUtil.Max(third & 0xffffL, fourth & 0xffffL)) << 32;
		first >>= 16;
		second >>= 16;
		third >>= 16;
		fourth >>= 16;
		return result | MathUtil.Max(MathUtil.Max(first & 0xffffL, second & 0xffffL), MathUtil.Max(third & 0xffffL, fourth & 0xffffL)) << 48;
	}

	private static ArchiveIoException PxbError(string source, ErrorContext context, string detail = null) {
		return ArchiveIoException.ForInvalidFile(source, context.Path, "PXB", detail);
	}

	/// <summary>
	/// Checks the 64-bit magic and version 1, then reads varint width and height and rejects values
	/// that are zero or negative, including varints that cast to a negative int.
	/// </summary>
	private static Size2 ReadPxbHeader(ByteReader reader, ErrorContext context) {
		if(reader.ReadInt64() != 727905341837693065L)
			throw ColorBuffer.PxbError("ColorBuffer.ReadPXBHeader", context);

		int version = (int) ArrayUtil.ReadVarInt(reader);
		if(version != 1)
			throw ColorBuffer.PxbError("ColorBuffer.ReadPXBHeader", context, new TextLogBuilder("Unknown format version: #").Render(version, NumberStyle.Default));

		int width = (int) ArrayUtil.ReadVarInt(reader);
		int height = (int) ArrayUtil.ReadVarInt(reader);
		if(width <= 0 || height <= 0)
			throw ColorBuffer.PxbError("ColorBuffer.ReadPXBHeader", context, new TextLogBuilderLevel2("Bad size: #x#").Append(width, NumberStyle.Default).Render(height, NumberStyle.Default));

		return new Size2(width, height);
	}

	/// <summary>
	/// Maps 0 to 65535 onto 0 to MaxChannel; buffers using exactly this mapping copy packed samples
	/// to and from AudioChunk without per-channel conversion.
	/// </summary>
	public static readonly ColorMapping DefaultRange = new ColorMapping(0.0, 65535.0, 0.0, AudioChunk.MaxChannel);

	private void BlendAt(int index, long color) {
		// Replaces the sample with PackedColor.Blend of the stored value and color.
		Storage[index] = PackedColor.Blend(Storage[index], color);
	}

	private void BlendPixel(int x, int y, long color) {
		// Clips to the buffer so the drawing methods can pass any coordinates.
		if(x < 0 || y < 0 || x >= ColumnCount || y >= RowCount)
			return;

		this.BlendAt(StartOffset + y * StrideBytes + x, color);
	}

	/// <summary>
	/// Scans every pixel to choose the smallest encoding: Alpha when any alpha is below 65535, Rgb
	/// when any pixel's color channels differ, Wide when a pixel changes through an 8-bit ARGB
	/// round trip. It returns early once all three are set.
	/// </summary>
	private RenderFlags2 DetectFormat() {
		RenderFlags2 flags = RenderFlags2.None;
		bool black = true;
		for(int row = 0; row < RowCount; row++) {
			int index = Offset(row);
			for(int column = 0; column < ColumnCount; column++) {
				long color = Storage[index++];
				int alpha = PackedColor.GetAlpha16(color);
				int red = PackedColor.GetRed16(color);
				int green = PackedColor.GetGreen16(color);
				int blue = PackedColor.GetBlue16(color);
				if(alpha < 65535)
					flags |= RenderFlags2.Alpha;
				if(red != 0 || green != 0 || blue != 0)
					black = false;
				if(red != green || green != blue)
					flags |= RenderFlags2.Rgb;
				if((flags & RenderFlags2.Wide) == 0 && color != PackedColor.FromArgb8888(PackedColor.ToArgb8888(color, true), true))
					flags |= RenderFlags2.Wide;
				if(flags == (RenderFlags2.Alpha | RenderFlags2.Rgb | RenderFlags2.Wide))
					return flags;
			}
		}

		// Gray is added when nothing was found, or when the colors are gray but not all black. An
		// opaque black image therefore gets Gray alone, and a translucent all-black one gets no
		// color plane.
		if(flags == RenderFlags2.None || (flags & RenderFlags2.Rgb) == 0 && !black)
			flags |= RenderFlags2.Gray;

		return flags;
	}

	/// <summary>
	/// Walks count samples spaced stride apart; transparent samples count as matching.
	/// </summary>
	private bool IsUniformLine(int index, int stride, int count, long color) {
		while(count-- > 0) {
			long value = Storage[index];
			if(value != color && !PackedColor.IsTransparent(value))
				return false;

			index += stride;
		}

		return true;
	}

	[HotPath]
	private int MapToChannel(int value) {
		// Negative inputs give 0; other values are scaled, offset, rounded with +0.5 and clamped
		// to 0 to 65535.
		if(value >= 0)
			return (int) MathUtil.Clamp(value * MapOffset.Scale + MapOffset.Offset + 0.5, 0.0, 65535.0);

		return 0;
	}

	[HotPath]
	private int MapFromChannel(int value) {
		// Scales and offsets a 16-bit channel, rounds it and clamps it to 0 to MaxChannel.
		return (int) MathUtil.Clamp(value * MapScale.Scale + MapScale.Offset + 0.5, 0.0, AudioChunk.MaxChannel);
	}

	/// <summary>
	/// Two longs per character code at index code × 2 and code × 2 + 1, holding the top and bottom
	/// eight lines; DrawChar reads each line as a byte from the most significant bit.
	/// </summary>
	private static readonly long[] Glyphs = { 0L, 0L, 139095292608957L, -7385479535745040384L, 139637372747715L, -1729382815256018944L, 1828650750L, -109150649593102336L, 272137470L, 8950921851584905216L, 104089839591L, -1794657805530038272L, 104094171135L, 9086038894197080064L, 6204L, 4330211041716731904L, -6205L, -4330211041716731905L, 3958338L, 4784577624825397248L, -3958339L, -4784577624825397249L, 33045917890764L, -3689349178955137024L, 66410502317628L, 1764874595334094848L, 69489336004656L, 3490554556075474944L, 140065315709795L, 7162948710605783040L, 103496236263L, 4385125153533591552L, 36240869367021304L, -1089659453835313152L, 569607660174910L, 2165675076471488512L, 26648092612632L, 9096171735660625920L, 112589990684262L, 7349987180141346816L, 140582263159579L, 1953184666173308928L, 35121013677934278L, 7797996801415446528L, 0L, -72340177116200960L, 26648092612632L, 9096172276826505216L, 26648092612632L, 1736164147709607936L, 26491762513944L, 1764914177752694784L, 1576190L, 871446527896190976L, 3170558L, 6931039826523193344L, 49344L, -4540191374342881280L, 2385663L, 7360007691030233088L, 272119932L, 9006915580741025792L, 4278090876L, 4051005457005805568L, 0L, 0L, 26646987675672L, 1729408748268552192L, 28823036501164032L, 0L, 465685081196L, 7853834011292991488L, 1736274849464089606L, 470281447389265920L, 3267759128L, 3486004390412681216L, 62038323263196L, -3689349187545071616L, 13563783209287680L, 0L, 13298027212848L, 3472301752521326592L, 52879839464460L, 868095422613159936L, 6700287L, 4352166089900163072L, 1579134L, 1736137656351326208L, 0L, 6781891604643840L, 254L, 0L, 0L, 26491358281728L, 33950744L, 3485997767573110784L, 66412068723675L, -4340513207970955264L, 26630812080152L, 1736164585796272128L, 137189946824752L, 6971791017393520640L, 137189946440710L, 434252649966075904L, 13315412380926L, 868082151164215296L, 280103821048838L, 434252649966075904L, 61988201888966L, -4123390172932866048L, 280126458039320L, 3472328295419215872L, 137193180265670L, -4123390172932866048L, 137193180265990L, 434048123623440384L, 404226048L, 6781787720122368L, 404226048L, 6781993878552576L, 25972715616L, 3465533133170933760L, 8257536L, 9079256848778919936L, 413123742726L, 871499716771184640L, 137193168050200L, 1729408748268552192L, 535910866654L, -2387822063604727808L, 17834529179390L, -4123389855105286144L, 277516734856294L, 7378698272010928128L, 66412051742912L, -4556967465061449728L, 273144458143334L, 7378704851900825600L, 279715691133032L, 6945226816466452480L, 279715691133032L, 6944657209313722368L, 66412051742942L, -4123496009516974080L, 218557040754374L, -4123389855105286144L, 66074181113880L, 1736164302328430592L, 33037090556940L, -3689349178955137024L, 253327479437432L, 7811043741749215232L, 264296724455520L, 6945226816466452480L, 215401199819715L, -4340410373568987136L, 218695288676046L, -4123389855105286144L, 137193180284614L, -4123390172932866048L, 277516734856288L, 6944657209313722368L, 137193180284614L, -4118860184824184832L, 277516734856300L, 7378698177521647616L, 137193173563404L, 488295845494521856L, 281318631413784L, 1736164302328430592L, 218557040740038L, -4123390172932866048L, 215245570425795L, -4366736714912235520L, 215245570425819L, -2594242272069419008L, 215244001253400L, 4352381332186202112L, 215245564296216L, 1736164302328430592L, 281215232645168L, 6972069198130315264L, 66177664561200L, 3472328346958823424L, 552991748152L, 2021559888395632640L, 66022439390220L, 868082280013234176L, 1168803700961968128L, 0L, 0L, 16711680L, 3472301700981719040L, 0L, 7867516L, -3689349187545071616L, 246704539987046L, 7378697722255114240L, 8177344L, -4557424587020697600L, 30838070471884L, -3689349187545071616L, 8177406L, -4557424587020697600L, 62038191698016L, 6944657209313722368L, 7785676L, -3689349161560541184L, 246704539203174L, 7378698177521647616L, 26491361957912L, 1736164302328430592L, 6622840489478L, 434041038645378048L, 246704538807416L, 8677423720064614400L, 61676134602776L, 1736164302328430592L, 15138779L, -2604246225859379200L, 14444134L, 7378697627765833728L, 8177350L, -4123390172932866048L, 14444134L, 7378697723872079872L, 7785676L, -3689349161573147136L, 14448230L, 6944657209313722368L, 8177248L, 4038821201722736640L, 17799166308400L, 3472334806589636608L, 13421772L, -3689349187545071616L, 12829635L, -4366736714912235520L, 12829635L, -2604207145951952896L, 12805692L, 1746383743217565696L, 13027014L, -4123390164241418240L, 16698392L, 3486004905808756736L, 15496646258712L, 1736164104759934976L, 26491762507800L, 1736164147709607936L, 123248785755672L, 1736164525666729984L, 130687264882688L, 0L, 272133318L, -4123329132857655296L, 66412051742912L, -4438794360380981248L, 224300385488076L, -3689349187545071616L, 3404294166202110L, -4557424587020697600L, 4565636142861436L, -3689349187545071616L, 224300379933820L, -3689349187545071616L, 27074477409438844L, -3689349187545071616L, 15881586477632636L, -3689349187545071616L, 1013342304L, 7366776311387258880L, 4565636143171326L, -4557424587020697600L, 217703310477054L, -4557424587020697600L, 27074477409748734L, -4557424587020697600L, 112150189709336L, 1736164302328430592L, 6821808229062680L, 1736164302328430592L, 27074477405247512L, 1736164302328430592L, 55732115054839494L, -88164588981321728L, 4065686137206523590L, -88164588981321728L, 1742998613176770684L, 6944663866513031168L, 7224091L, 9140297847407640576L, 68637013376716L, -3689348809587949568L, 4565636143171270L, -4123390172932866048L, 217703310476998L, -4123390172932866048L, 27074477409748678L, -4123390172932866048L, 13643616464194764L, -3689349187545071616L, 27074477414993100L, -3689349187545071616L, 217703315326662L, -4123390164241451008L, 55732581299570374L, -4123390172932866048L, 55732899127150278L, -4123390172932866048L, 6782332170191040L, -4360020897889779712L, 15881777074692192L, 6944804595411451904L, 214843862351640L, -65275703238590464L, 71044284490606191L, 7378698233356222464L, 3970439971372568L, 1736164151340826624L, 6808588323916924L, -3689349187545071616L, 3404294161700888L, 1736164302328430592L, 6808588324226758L, -4123390172932866048L, 6808588329471180L, -3689349187545071616L, 130687279326822L, 7378697627765833728L, 8564721445630312158L, -3546929102801862656L, 17007710755126784L, 0L, 15881810747620352L, 0L, 52982719721568L, -4555735737160433664L, 65216L, -4557431716666408960L, 65030L, 434041011157598208L, 54255138319898672L, 6975683323118944256L, 54255138319898672L, 7408023630204239872L, 26491359860760L, 4340410214655197184L, 3566808L, 7797419804838592512L, 14183478L, 7843018751065718784L, 1244138381106221380L, 1244138381106221380L, 6172840429334713770L, 6172840429334713770L, -2488276762212442761L, -2488276762212442761L, 1736164148113840152L, 1736164148113840152L, 1736164148113840376L, 1736164148113840152L, 1736164148128520440L, 1736164148113840152L, 3906369333256140534L, 3906369333256140342L, 254L, 3906369333256140342L, 16259320L, 1736164148113840152L, 3906369333268711158L, 3906369333256140342L, 3906369333256140342L, 3906369333256140342L, 16647926L, 3906369333256140342L, 3906369333268711166L, 0L, 3906369333256140542L, 0L, 1736164148128520440L, 0L, 248L, 1736164148113840152L, 1736164148113840159L, 0L, 1736164148113840383L, 0L, 255L, 1736164148113840152L, 1736164148113840159L, 1736164148113840152L, 255L, 0L, 1736164148113840383L, 1736164148113840152L, 1736164148114298911L, 1736164148113840152L, 3906369333256140343L, 3906369333256140342L, 3906369333256204351L, 0L, 4141111L, 3906369333256140342L, 3906369333268775167L, 0L, 16711927L, 3906369333256140342L, 3906369333256204343L, 3906369333256140342L, 16711935L, 0L, 3906369333268775159L, 3906369333256140342L, 1736164148128973055L, 0L, 3906369333256140543L, 0L, 16711935L, 1736164148113840152L, 255L, 3906369333256140342L, 3906369333256140351L, 0L, 1736164148114298911L, 0L, 2037791L, 1736164148113840152L, 63L, 3906369333256140342L, 3906369333256140543L, 3906369333256140342L, 1736164148128979199L, 1736164148113840152L, 1736164148113840376L, 0L, 31L, 1736164148113840152L, -1L, -1L, 255L, -1L, -1085102592571150096L, -1085102592571150096L, 1085102592571150095L, 1085102592571150095L, -256L, 0L, 7789784L, -2821262767183364096L, 132821004638412L, -4123389829335482368L, 280129691500736L, -4557430892032688128L, 4268518508L, 7812738664693235712L, 1094249885720L, 3486004905808756736L, 8313048L, -2821267190999678976L, 1717986918L, 7384883457635123200L, 1994135576L, 1736164147709607936L, 541572490854L, 7366790019916234752L, 242343134974L, -4123489421037142016L, 62039842539116L, 7812739223038984192L, 33191910719078L, 7378697447377207296L, 8313819L, -2630665132337790976L, 12993879003L, -901176497677533184L, 30994100943968L, 6944603522222522368L, 535910860486L, -4123389855105286144L, 4261413118L, 279275953455104L, 404258328L, 1729383352126930944L, 206561871372L, 1742893596958261248L, 51945431088L, 1732760497796677632L, 15509581469720L, 1736164148113840152L, 1736164148113840152L, -2821267190999678976L, 404226174L, 6781787720122368L, 7789568L, 8564720591351840768L, 15881810747588608L, 0L, 24L, 1729382256910270464L, 0L, 1729382256910270464L, 4235370531917036L, 7812685544537718784L, 60917807900814336L, 0L, 31762899685406720L, 0L, 2088533116L, 8970180897257029632L, 0L, 0L };
	/// <summary>
	/// Shared pool behind Create and MarkDirty.
	/// </summary>
	private static readonly SingletonBase<LongRasterFactory> Pool = new DefaultSingleton<LongRasterFactory>();
}
