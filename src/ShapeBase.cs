/*
 * Holds a shape's optional coordinate system and filter, and supplies factory methods for boxes,
 * checkerboards, circles, lines, triangulators and two kinds of rasterizer factory. The
 * constructor stores an empty coordinate system or filter as null, and the Space and Filter
 * properties turn null back into shared empty instances. Decode reads those two fields in the same
 * order Encode writes them. Read accepts the header and version that ShapeExtensions.Save writes,
 * then decodes the compressed body.
 */
using System;

abstract class ShapeBase : ShapeBase2
{
	public static IBinder<IVectorShape> AllShapes {
		get {
			return ShapeCodec.Holder.Get();
		}
	}

	/// <summary>
	/// Null stands for an empty coordinate system.
	/// </summary>
	internal CoordinateSystem StrokeColor;

	public sealed override CoordinateSystem Space {
		get {
			// Callers never see null here, because a null field maps to the shared empty instance.
			return this.StrokeColor ?? CoordinateSystem.Empty;
		}
	}

	/// <summary>
	/// Null stands for an empty filter.
	/// </summary>
	internal ArrayReader FillBrush;

	public sealed override ArrayReader Filter {
		get {
			return this.FillBrush ?? ArrayBuilder.Empty;
		}
	}

	[Factory]
	[HotPath]
	public static IVectorShape Create(Rect2d bounds, CoordinateSystem space = null, ArrayReader filter = null, double radius = 0, StyleFlags2 flags = StyleFlags2.None)
	{
		// With no flags, any radius the caller passed is replaced. For example, radius 5 with
		// StyleFlags2.None becomes MathUtil.Epsilon.
		if (flags == StyleFlags2.None) {
			radius = MathUtil.Epsilon;
		}
		return new BoxShape(bounds, space, filter, flags, radius);
	}

	[Factory]
	[HotPath]
	public static IVectorShape Create(double cellSize = 1, Point2 origin = default(Point2), CoordinateSystem space = null, ArrayReader filter = null)
	{
		return new CheckerBoardShape(cellSize, origin, space, filter);
	}

	[Factory]
	[HotPath]
	public static IVectorShape Create(Point2 center, double radius = 0, CoordinateSystem space = null, ArrayReader filter = null)
	{
		return new CircleShape(center, radius, space, filter);
	}

	[Factory]
	public static Triangulator Create(int first = 0, int second = 0, int third = 0)
	{
		return new Triangulator(first, second, third);
	}

	[Factory]
	public static IVectorShape Create(CoordinateSystem space = null, ArrayReader filter = null, double width = 0)
	{
		return new LineShape(space, filter, width);
	}

	[Factory]
	public static IVectorShape Read([Borrowed] BinaryStream stream)
	{
		// The stream is disposed when this method returns or throws.
		using (stream) {
			// The fixed 64-bit header must match the value Save writes, or the file is rejected
			// before anything else is read.
			if (stream.ReadInt64() != 727905341938025353L) {
				throw FormatError("Shape.ReadCSH", (ErrorContext)stream);
			}
			// The version is stored as a variable-length integer, and only version 1 is accepted.
			int version = (int)ArrayUtil.ReadVarInt((ByteReader)stream);
			if (version != 1) {
				throw FormatError("Shape.ReadCSH", (ErrorContext)stream, new TextLogBuilder("Unknown format version: #").Render(version, NumberStyle.Default));
			}
			// The rest of the stream is compressed data, so it is decompressed and buffered before
			// the shape is decoded.
			return (IVectorShape)ShapeFormat.Read(((ReadAheadStream2)BufferedStreamFactory.Compressed(stream, true, stream.Path, "CSH", 0L)).Buffered(65536, 16));
		}
	}

	public static IRouteFactory<HeightmapRegion> Create(Sample sample, double scale)
	{
		return new ContourRasterizerFactory(sample, scale);
	}

	public static IRouteFactory<HeightmapRegion> Create(ChannelIndex channel, double scale)
	{
		return new ContourRasterizerFactory(channel, scale);
	}

	public static IRouteFactory<ColorBuffer> Create(INumber value)
	{
		// The pattern defaults to solid.
		return ShapeBase.Create(value, DashPattern.Solid);
	}

	public static IRouteFactory<ColorBuffer> Create(INumber value, DashPattern pattern)
	{
		return new ImplicitRasterizerFactory(value, pattern);
	}

	public override ISerializable Decode(int version, BinaryStream2 stream)
	{
		// This read order must match Encode's write order, or the fields would be swapped.
		this.StrokeColor = ShapeBase2.ReadSpace(stream, false);
		this.FillBrush = ShapeBase2.ReadFilter(stream, false);
		return this;
	}

	public override void Encode(int version, BinaryStream2 stream)
	{
		ShapeBase2.Write(stream, this.StrokeColor);
		ShapeBase2.Write(stream, this.FillBrush);
	}

	protected ShapeBase(ReadContext context, CoordinateSystem space = null, ArrayReader filter = null) : base(context)
	{
		// Empty values are stored as null, so a null field and an empty one encode the same way.
		this.StrokeColor = space == null || space.Equals((INamedItem)CoordinateSystem.Empty) ? null : space;
		this.FillBrush = filter == null || filter.IsEmpty ? null : filter;
	}

	static ArchiveIoException FormatError(string operation, ErrorContext context, string message = null)
	{
		// Every format error names the file path and the CSH format.
		return ArchiveIoException.ForInvalidFile(operation, context.Path, "CSH", message);
	}
}
