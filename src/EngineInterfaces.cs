/// <summary>
/// Declares the engine's contracts as interfaces, delegates and enums, none of which holds state of
/// its own. They cover arithmetic and comparison over struct values, shape and area evaluation,
/// vector shapes and routing, grid buffers and their draw state, tiled render surfaces, and
/// composable scalar, vector and color functions. The first interface computes in TValue and
/// crosses to TSource only through Scale and ToSource. Every member with a body is a default
/// interface method that forwards an alternate name to another member, as Lock and Map do to
/// ReadRange, so an implementation supplies that member once. Many enums give several names to one
/// value, and the flag enums mix single bits with combined masks, so tests must compare whole
/// values and a switch can list each value only once.
/// </summary>
[ValueContract]
internal interface IScalarArithmetic<TSource, TValue> where TSource : struct where TValue : struct
{
	TValue Identity { get; }
	[HotPath]
	TValue Scale(TSource source, double factor, int count);
	[HotPath]
	bool IsEqual(TValue left, TValue right);
	[HotPath]
	TValue Negate(TValue value);
	[HotPath]
	TValue Add(TValue left, TValue right);
	[HotPath]
	TSource ToSource(TValue value);
	[HotPath]
	double Norm(TValue value);
}

/// <summary>
/// Every member returns void, so an implementation can only act on or record the calls. The caller
/// decides the order, such as BeginPath before DrawSegment and ClosePath after it.
/// </summary>
internal interface IPathCommands
{
	void MoveTo(double x, double y);
	void SetFill(bool enabled);
	void SetStroke(bool enabled, int width);
	void SetSize(int width, int height);
	void BeginPath();
	void DrawSegment(Bounds32 start, Bounds32 end, Affine3d transform, double tolerance);
	void ClosePath();
	void ApplyBrush(Affine3d transform);
}

[ValueContract]
internal interface IValueEvaluator<in TContext, in TShape> where TContext : struct where TShape : struct
{
	[HotPath]
	double Evaluate(TShape shape, double tolerance, TContext context);
	/// <summary>
	/// Distance takes the same inputs as Evaluate and also hands back an Edge and a point through
	/// out parameters. Use Evaluate when only the number is needed.
	/// </summary>
	[HotPath]
	double Distance(TShape shape, double tolerance, TContext context, out Edge edge, out Vector3 point);
}

/// <summary>
/// Compare takes a raw TValue and an already converted TResult, so one value passed through Convert
/// can be compared against many others without converting it again. IsValid is the only member
/// without HotPath.
/// </summary>
internal interface IValueComparer<in TValue, TResult> where TValue : struct where TResult : struct
{
	[HotPath]
	TResult Convert(TValue value);
	[HotPath]
	int Compare(TValue value, TResult other);
	[HotPath]
	bool IsLess(TValue left, TValue right);
	[HotPath]
	bool IsGreater(TValue left, TValue right);
	bool IsValid(TValue value);
}

[ValueContract]
internal interface IAreaEvaluator<in TContext> where TContext : struct
{
	/// <summary>
	/// Integrate mirrors IValueEvaluator.Distance but takes a Box instead of a shape, and it
	/// reports an Edge and a point through the same kind of out parameters.
	/// </summary>
	[HotPath]
	double Integrate(Box box, double tolerance, TContext context, out Edge edge, out Vector3 point);
}

[ValueContract]
internal interface IBlockProcessor<TItem, TKey, in TContext, in TValue> where TItem : struct where TKey : struct where TContext : struct where TValue : struct
{
	[HotPath]
	int ProcessBlock(int count, int[] indices, TItem[] items, TItem seed, TContext context, bool reverse);
	[HotPath]
	int ProcessRange(TItem first, TItem last, TContext context, TValue first2, TValue second, TValue third);
	/// <summary>
	/// TKey appears only here, as the key type of the Coder table. ProcessBlock and ProcessRange
	/// never use it.
	/// </summary>
	[HotPath]
	int ProcessWithContext(bool reverse, TItem item, Coder<TItem, TKey> table, int index, TContext context, TValue first, TValue second, TValue third);
}

[ValueContract]
internal interface IEquivalence<in TValue> where TValue : struct
{
	[HotPath]
	bool AreEquivalent(TValue left, TValue right);
}

[ValueContract]
internal interface ITernaryMapper<in TInput, TResult, in TFirst, in TSecond> where TInput : struct where TResult : struct where TFirst : struct where TSecond : struct
{
	/// <summary>
	/// Map receives both bounds, low and high, in the result type, next to the two extra arguments
	/// and the input.
	/// </summary>
	[HotPath]
	TResult Map(TFirst first, TSecond second, TInput input, TResult low, TResult high);
}

internal interface IToggleable
{
	bool IsEnabled { get; set; }
}

/// <summary>
/// TItem is contravariant, so a sink of a base class can be passed where a sink of a derived class
/// is expected. IItemSource below is covariant the other way round.
/// </summary>
internal interface IItemSink<in TItem> where TItem : class
{
	[Indexed]
	int Capacity { get; }
	[Synchronized]
	void Insert(TItem item, int index);
}

internal interface IItemSource<out TItem> where TItem : class
{
	[Indexed]
	int Length { get; }
	TItem Get(int index);
	void Remove(int index);
}

internal interface IVectorFactory
{
	[HotPath]
	Point2 Create(double x, double y);
}

/// <summary>
/// Three sets of names share the values 1 to 7: the status names, the quarter turns and the square
/// symmetries. Because of this, a switch cannot hold both Pending and Rotate90, since duplicate
/// case values are a compile error. ToString of a shared value may also print any of the names that
/// carry it.
/// </summary>
internal enum ErrorCode : int
{
	Unset = 0,
	None = Unset,
	Pending = 1,
	Ready = 2,
	Busy = 3,
	Done = 4,
	Failed = 5,
	Aborted = 6,
	Closed = 7,
	/// <summary>
	/// As a pixel transform the codes 1..3 are the quarter turns: Rotate90 maps (x, y) to
	/// (h - 1 - y, x), Rotate270 is its inverse and Rotate180 the half turn.
	/// </summary>
	Rotate90 = 1,
	Rotate270 = 2,
	Rotate180 = 3,
	/// <summary>
	/// As a 2D transform (Transforms in ResolutionUtil) the eight symmetries of the square, 0..7.
	/// </summary>
	Rotate = 1,
	RotateInv = 2,
	Center = 3,
	Vertical = 4,
	Horizontal = 5,
	Diagonal = 6,
	DiagonalInv = 7,
	/// <summary>Pixel transform names of the mirror symmetries (same values as Vertical..DiagonalInv).</summary>
	FlipVertical = 4,
	FlipHorizontal = 5,
	Transpose = 6,
	Transverse = 7,
}

/// <summary>
/// Read and ReadOnly are the same bit, 1. All is 7, the union of Read, Write and Execute only. A
/// value holding Blocks (8) or any higher bit is therefore not covered by All: for example, (All
/// &amp; Blocks) is 0.
/// </summary>
[System.Flags]
internal enum AccessFlags : int
{
	None = 0,
	Read = 1,
	ReadOnly = 1,
	Write = 2,
	Execute = 4,
	All = 7,
	Blocks = 8,
	Layout = 16,
	Modified = 32,
	Regions = 64,
}

internal interface ISequenced
{
	int Sequence { get; }
}

/// <summary>
/// Bind, Release and Unbind all address a binding by its int slot, and only Bind supplies the
/// ColorBuffer.
/// </summary>
internal interface IResourceBinder : Disposable, IDisposableResource, System.IDisposable
{
	void Bind(int slot, ColorBuffer buffer);
	void Release(int slot);
	void Unbind(int slot);
}

internal interface IDataSession : Disposable, IDisposableResource, System.IDisposable, ISequenced, ISourced, ILayerInfo, IFactory
{
	Region Reader { get; }
	BufferOptions Writer { get; }
	VerticalRange Cursor { get; }
	[Configure]
	CanvasBase Open([Borrowed] IResourceBinder binder);
	[Synchronized]
	Sample Prepare(CubeCoord coord);
}

/// <summary>
/// Shape operations such as Union, Subtract, Append, Take and Repeat return IVectorShape, as do the
/// IVectorTransforms members this interface inherits, so calls can be chained. Measure defaults to
/// tolerance 0 and a null factory.
/// </summary>
internal interface IVectorShape : ILayoutInfo, IFactory, IVectorTransforms, ISerializable
{
	Rect2d Origin { get; }
	bool IsClosed { get; }
	bool IsFilled { get; }
	Boundaries<Rect2d> Segments { get; }
	Rect2d Pivot { get; }
	[Synchronized]
	int Measure(Rect2d bounds, double tolerance = 0d, IVectorFactory factory = null);
	int[] GetIndices();
	[Synchronized]
	double Offset(double x, double y, double maxDistance = double.MaxValue);
	[Synchronized]
	double OffsetDetailed(double x, double y, out Edge edge, out Vector3 point, double maxDistance = double.MaxValue);
	Size2 SampleAt(int index);
	int CountAt(int index);
	int IndexOf(int index);
	Size2 PointAt(int index);
	IVectorShape WithMode(Orientation orientation);
	IVectorShape Union(IVectorShape other);
	IVectorShape Take(int count);
	int ModeIndex(Orientation orientation);
	int Compare(IVectorShape other);
	IVectorShape Subtract(IVectorShape other);
	IVectorShape Repeat(int count);
	IVectorShape Append(IVectorShape other);
	Size2 EdgeAt(int index);
	Edge FrameAt(int index);
	double Weight(int index, StyleFlags2 style);
	Point2 VertexAt(int index);
	double Evaluate(double x, double y, LinearMap map);
}

internal interface ILayoutInfo : IFactory
{
	int Width { get; }
	int Height { get; }
	CoordinateSystem Anchor { get; }
	ArrayReader Alignment { get; }
	int Depth { get; }
	int Layer { get; }
	Alignment Mode { get; }
	StyleFlags2 Style { get; }
	int Rank { get; }
}

internal interface IVectorTransforms
{
	IVectorShape ToAbsolute();
	IVectorShape Normalize();
	IVectorShape Resample(Alignment alignment, double spacing = 0d);
	IVectorShape Flatten();
	IVectorShape Simplify();
	IVectorShape Intersect(IVectorShape other);
	IVectorShape Exclude(IVectorShape other);
	IVectorShape Scaled(double factor);
	IVectorShape Invert();
	IVectorShape Transform(Matrix3 matrix);
	IVectorShape Translate(CoordinateSystem system, double offset = 0d);
	IVectorShape Rotate(double angle = 0d);
	IVectorShape Extrude(CoordinateTransformation operation, double depth = 0d, GeocentricTransform transform = null, Corner corner = default(Corner));
	IVectorShape Clip(CoordinateSystem system);
	IVectorShape ClipBy(ArrayReader reader);
}

/// <summary>
/// Router points back to the factory that creates queues from a shape, so a queue and its
/// IRouteFactory reach each other. TryRoute defaults scale to 1 and orientation to Unknown, not to
/// North, the zero value.
/// </summary>
internal interface IRouteQueue<in TLayout> where TLayout : class, IBoundedLayout
{
	INumber Route { get; }
	IRouteFactory<TLayout> Router { get; }
	bool IsOpen { get; }
	bool IsActive { get; }
	Interval Next();
	Interval NextFor(TLayout layout);
	bool TryRoute(TLayout layout, Rect2d bounds = default(Rect2d), double scale = 1d, Visibility visibility = default(Visibility), Orientation orientation = Orientation.Unknown, IVectorFactory factory = null);
}

internal interface IRouteFactory<in TLayout> where TLayout : class, IBoundedLayout
{
	IRouteQueue<TLayout> CreateQueue(IVectorShape shape);
}

internal interface IRouteSession : IAcquirable<IRouteSession>, Disposable, IDisposableResource, System.IDisposable, IRouteInfo, IDescribable
{
	[Configure]
	[Releases]
	IRouteSession Derive(IRouteKey key);
	IRouteSession AsShape();
	IVectorShape GetShape();
	bool IsValid();
}

internal interface IRouteChecker : IFactory
{
	bool Check(IRouteInfo info);
}

internal interface IRouteInfo
{
	RouteKind Kind { get; }
	bool IsResolved { get; }
	CoordinateSystem GetCoordinateSystem();
	int GetCount();
	ArrayReader GetAlignment();
	Alignment GetOrigin();
	StyleFlags2 GetStyle();
}

/// <summary>
/// The three Replace members take an index and return the element type they replace. The three
/// Extend members return a new IRouteKey. Equality between keys comes from
/// IEquatable&lt;IRouteKey&gt;.
/// </summary>
internal interface IRouteKey : IFactory, System.IEquatable<IRouteKey>
{
	IRouteKey Combine(IRouteKey other);
	IRouteKey WithName(string name = null);
	CoordinateSystem Replace(int index, CoordinateSystem system);
	ArrayReader ReplaceAlign(int index, ArrayReader reader);
	StyleFlags2 ReplaceStyle(int index, StyleFlags2 style);
	IRouteKey Extend(CoordinateSystem system);
	IRouteKey ExtendAlign(ArrayReader reader);
	IRouteKey ExtendStyle(StyleFlags2 style);
}

/// <summary>
/// Mixed is 7, covering Direct, Indirect and Looped, and All is 31, adding Deferred and Cached.
/// Cleanup (32) and every higher bit lie outside All. The alias names collapse onto Elevation (64),
/// Geographic (128), Merge (512) and Metadata (4096): for example, ReadWeights and Values both test
/// the Elevation bit.
/// </summary>
[System.Flags]
internal enum RouteKind : int
{
	None = 0,
	Direct = 1,
	Indirect = 2,
	Looped = 4,
	Mixed = 7,
	Deferred = 8,
	Cached = 16,
	All = 31,
	Cleanup = 32,
	Elevation = 64,
	Geographic = 128,
	Georef = Geographic,
	Merge = 512,
	MergePolygons = Merge,
	MergeRecords = Merge,
	Metadata = 4096,
	Properties = Metadata,
	ReadMetadata = Metadata,
	ReadProjection = Geographic,
	ReadWeights = Elevation,
	Validate = 131072,
	Values = Elevation,
}

/// <summary>
/// Sticky and Persistent are one bit, 8, which is declared before the lower bits 1, 2 and 4.
/// Validate is 16.
/// </summary>
[System.Flags]
internal enum RouteOption : int
{
	None = 0,
	Sticky = 8,
	Persistent = 8,
	CancelOpposite = 1,
	Cleanup = 2,
	Reverse = 4,
	Validate = 16,
}

/// <summary>
/// This enum is not a flag set, and the values 8, 9, 22 and 23 are unnamed. Unknown (27) and
/// Unsigned (28) come after the aliases, and those aliases reuse existing values instead of adding
/// new ones.
/// </summary>
internal enum Alignment : int
{
	Start = 0,
	Center = 1,
	End = 2,
	Justify = 3,
	Stretch = 4,
	Baseline = 5,
	Spread = 6,
	Cube = 7,
	// The one cube mode: CubeShape reports Cubemap, RasterSourceBase and the shape type list say Cube.
	Cubemap = Cube,
	Graph = 10,
	Group = 11,
	Implicit = 12,
	Inverse = 13,
	Lines = 14,
	Mesh = 15,
	Mixed = 16,
	None = 17,
	PerFace = 18,
	Points = 19,
	Polygon = 20,
	Polygons = 21,
	Signed = 24,
	Solid = 25,
	Triangles = 26,
	// ShapeBase2's names for the kinds ShapeBase3.Kind reports: linked runs carry a winding.
	Segments = Lines,
	Polylines = Polygons,
	Faces = Triangles,
	Unknown = 27,
	Unsigned = 28,
}

/// <summary>
/// Underline is 3, which is Bold and Italic together. As a result, (flags &amp; Underline) != 0 is
/// true for either bit alone, and HasFlag(Underline) is true only when both are set. All is 255,
/// covering every bit up to Z (128).
/// </summary>
[System.Flags]
internal enum StyleFlags2 : int
{
	None = 0,
	Bold = 1,
	Italic = 2,
	Underline = 3,
	All = 255,
	Custom = 4,
	Elevation = 8,
	Measure = 16,
	Vertical = 32,
	W = 64,
	Z = 128,
}

/// <summary>
/// Default and None are both 0. All is 31, covering Outline through Glow, so Append, Counter,
/// Dynamic and Raw are outside it.
/// </summary>
[System.Flags]
internal enum ShapeFlags : int
{
	None = 0,
	Outline = 1,
	Fill = 2,
	Border = 4,
	Shadow = 8,
	Glow = 16,
	All = 31,
	Append = 32,
	Counter = 64,
	Default = 0,
	Dynamic = 128,
	Raw = 256,
}

internal enum Anchor : int
{
	Top = 0,
	Bottom = 1,
	Begin = 2,
	Discard = 3,
	End = 4,
	NoOverwrite = 5,
	None = 6,
	Start = 7,
	UnsignedShort = 8,
}

internal partial interface IGridSource
{
	bool SupportsStructured { get; }
	[Configure]
	IndexBuffer GetGrid(int count, ShapeFlags flags);
	[Configure]
	IndexBuffer GetGridFromIndices(int[] indices, int offset = 0, int count = 0);
	[Configure]
	IGridBuffer GetCell(int rows, int columns, ShapeFlags flags);
	[Configure]
	IGridBuffer GetCellWith(int rows, ByteBuffer buffer);
	[Configure]
	VertexArray GetView(VertexLayout layout, int count, ShapeFlags flags);
	[Configure]
	VertexArray GetViewWith(VertexLayout layout, ByteBuffer buffer);
	bool HasFlag(int rows, int columns, ShapeFlags flags);
	bool Contains(VertexElement element);
	/// <summary>A vertex array of count vertices in the layout (GetView).</summary>
	VertexArray CreateCell(VertexLayout layout, int count, ShapeFlags flags) => GetView(layout, count, flags);
	/// <summary>
	/// MakeView, like CreateCell, forwards unchanged to GetView, so an implementation's GetView
	/// decides all three. Default members like these are reachable only through the interface type
	/// unless the class declares its own.
	/// </summary>
	VertexArray MakeView(VertexLayout layout, int count, ShapeFlags flags) => GetView(layout, count, flags);
}

internal interface IGridBuffer : IAllocator, IBufferOwner, Disposable, IDisposableResource, System.IDisposable, IGridCell, IAcquirable<IGridCell>, IBufferView
{
	[Indexed]
	int RowCount { get; }
	ByteBuffer ReadRange(Anchor anchor, int count = -1);
	/// <summary>Locks a range for writing (ReadRange): the returned buffer maps the range.</summary>
	ByteBuffer Lock(Anchor anchor, int count = -1) => ReadRange(anchor, count);
	/// <summary>
	/// Map is a second forwarder to ReadRange, like Lock, with the same count default of -1.
	/// </summary>
	ByteBuffer Map(Anchor anchor, int count = -1) => ReadRange(anchor, count);
	/// <summary>
	/// Clear uses the same count default of -1 as ReadRange, and starts at 0.
	/// </summary>
	void Clear(int start = 0, int count = -1);
	void Flush();
	void WriteRange(int offset, ByteBuffer source, int start, int count, Anchor anchor = Anchor.Top);
	void WriteIndices(int offset, [ArrayParam] int[] indices, int start, int count, Anchor anchor = Anchor.Top);
}

/// <summary>
/// IStateProvider further down has the same members, except that IsBusy there is named IsActive.
/// </summary>
internal interface IGridController
{
	IGridBuffer Buffer { get; set; }
	[Indexed]
	bool IsBusy { get; }
	void Configure(int x = 1, int y = 1, int z = 1);
	void Select(int index);
}

internal interface IGridState
{
	IGridBuffer Buffer { get; set; }
	[Indexed]
	bool CanUndo { get; }
	[Indexed]
	bool CanRedo { get; }
	[Indexed]
	bool IsDirty { get; }
	[Indexed]
	bool IsLocked { get; }
	[Indexed]
	bool IsReadOnly { get; }
	int Version { get; set; }
	LayoutMode Mode { get; set; }
	void SetRange(int start, int count);
	void InsertRange(int start, int count, int value = 0);
	void RemoveRange(int start, int count);
	void Reset();
	/// <summary>Draws count vertices from start (SetRange).</summary>
	void AssignVertices(int start, int count) => SetRange(start, count);
	/// <summary>Draws count vertices from start in the current mode (SetRange).</summary>
	void Draw(int start, int count) => SetRange(start, count);
	/// <summary>Draws count indices from start (InsertRange).</summary>
	void AssignIndices(int start, int count, int value = 0) => InsertRange(start, count, value);
	/// <summary>
	/// DrawIndices passes baseVertex as InsertRange's value argument. Unlike AssignIndices, it
	/// gives that argument no default.
	/// </summary>
	void DrawIndices(int start, int count, int baseVertex) => InsertRange(start, count, baseVertex);
	/// <summary>
	/// DrawVertices, AssignVertices and Draw all forward to SetRange, so changing SetRange changes
	/// all three.
	/// </summary>
	void DrawVertices(int start, int count) => SetRange(start, count);
}

internal partial interface IGridCell : IAcquirable<IGridCell>, Disposable, IDisposableResource, System.IDisposable, IBufferView
{
	ValueKind Usage { get; }
	string Label2 { get; set; }
	bool Validate();
	void ValidateAt(int index);
}

internal interface IGridLayout : IToggleable
{
	PixelFormat Frame { get; }
	int Columns { get; }
	int Rows { get; }
	int Spacing { get; }
}

internal interface IGridRange : IBufferOwner, Disposable, IDisposableResource, System.IDisposable, IGridCell, IAcquirable<IGridCell>, IBufferView
{
	[Indexed]
	PixelFormat Range { get; }
	[Indexed]
	bool IsEmpty { get; }
	[Indexed]
	int Span { get; }
}

internal interface IGridSlice : IGridRange, IBufferOwner, Disposable, IDisposableResource, System.IDisposable, IGridCell, IAcquirable<IGridCell>, IBufferView
{
	[Indexed]
	int OffsetX { get; }
	[Indexed]
	int OffsetY { get; }
	[Indexed]
	int OffsetZ { get; }
	/// <summary>
	/// Slice defaults the offsets to 0 and width and height to int.MaxValue.
	/// </summary>
	void Slice(SampleLevel level, int x = 0, int y = 0, int z = 0, int width = int.MaxValue, int height = int.MaxValue);
}

internal interface IGridView
{
	ITree Source6 { get; }
	int Index { get; }
	void Bind(ITree tree, int index = 0);
}

internal partial interface IGridFactory
{
	[Indexed]
	long Total { get; }
	[Indexed]
	int Dimension { get; }
	[Indexed]
	long Capacity { get; }
	/// <summary>
	/// Create defaults to one level, one sample and clear set to true. Transform below has a null
	/// fallback by default.
	/// </summary>
	[Configure]
	IGridSlice Create(int width, int height, PixelFormat format, int levels = 1, bool clear = true, int samples = 1);
	[Configure]
	IGridSlice CreateFrom(SampleLevel[] levels, bool clear = true);
	[HotPath]
	PixelFormat Transform(PixelFormat format, bool linear, PixelFormat fallback = null);
	[HotPath]
	Size2 GetSize(int width, int height);
}

internal interface IDrawable
{
	void Draw();
	[MemberTag]
	void SetColor(float red, float green = 0f, float blue = 0f, float alpha = 0f);
	[MemberTag]
	void SetPosition(int x, int y = 0, int z = 0, int w = 0);
}

internal interface ColorTarget : IDrawable
{
	void SetPoint(ByteBuffer buffer);
	[MemberTag]
	void Emit(int x, int y = 0, int z = 0, int w = 0);
	/// <summary>
	/// Overload resolution decides between the two Emit overloads. Emit(1, 2) picks the int one,
	/// while Emit(1, 2f) picks the float one because the int converts implicitly to float.
	/// LineTarget avoids this by naming its float form StretchF.
	/// </summary>
	[MemberTag]
	void Emit(float x, float y = 0f, float z = 0f, float w = 0f);
}

internal interface LineTarget : IDrawable
{
	void SetLine(BinaryStream stream);
	[MemberTag]
	void Stretch(int x, int y = 0, int z = 0, int w = 0);
	[MemberTag]
	void StretchF(float x, float y = 0f, float z = 0f, float w = 0f);
}

internal interface IBoundsProvider
{
	VertexLayout Bounds { get; }
}

internal interface IStateProvider
{
	IGridBuffer Buffer { get; set; }
	[Indexed]
	bool IsActive { get; }
	void Configure(int x = 1, int y = 1, int z = 1);
	void Select(int index);
}

/// <summary>
/// Points aliases PointList (7) and Triangles aliases TriangleList (9), and the value 8 is unnamed.
/// </summary>
[EnumInfo]
internal enum LayoutMode : int
{
	Auto = 0,
	Fixed = 1,
	Fluid = 2,
	Grid = 3,
	Custom = 4,
	LineList = 5,
	LineStrip = 6,
	PointList = 7,
	Points = PointList,
	TriangleList = 9,
	TriangleStrip = 10,
	Triangles = TriangleList,
}

internal enum ValueKind : int
{
	None = 0,
	Number = 1,
	Text = 2,
	Pending = 3,
	Ready = 4,
	Resource = 5,
	Static = 6,
	Texture = 7,
	Unavailable = 8,
}

/// <summary>
/// Write is 3 and Delete is 5, so both include the Read bit. For a value of Delete, HasFlag(Read)
/// is true but HasFlag(Write) is false: 5 &amp; 3 = 1, which is not 3.
/// </summary>
[System.Flags]
internal enum Permission : int
{
	None = 0,
	Read = 1,
	Write = 3,
	Delete = 5,
	All = 7,
}

internal enum ColorIndex : int
{
	Zero = 0,
	One = 1,
	Two = 2,
	Three = 3,
	Four = 4,
	Five = 5,
	Six = 6,
	Seven = 7,
	Eight = 8,
	Nine = 9,
	Byte = 10,
	First = 11,
	Float = 12,
	Int = 13,
	Int10 = 14,
	SByte = 15,
	Short = 16,
	UInt = 17,
	UInt10 = 18,
	UShort = 19,
}

internal enum Direction2 : int
{
	North = 0,
	East = 1,
	South = 2,
	West = 3,
	Up = 4,
	Down = 5,
	Color = 6,
	Custom = 7,
	Float2 = 8,
	Float3 = 9,
	Float4 = 10,
	None = 11,
	Normal = 12,
	Position = 13,
	Short4N = 14,
	Tangent = 15,
	TexCoord = 16,
	UByte4N = 17,
}

[System.Flags]
internal enum DrawFlags : int
{
	None = 0,
	Stroke = 1,
	Fill = 2,
	Outline = 4,
	Shadow = 8,
	Glow = 16,
	Glass = 32,
	/// <summary>
	/// All is the union of every flag, Buffers and Caches included (255), so that a plain Flush()
	/// also refreshes page buffers and drops caches.
	/// </summary>
	All = 255,
	Buffers = 64,
	Caches = 128,
}

/// <summary>
/// Union is 4, and 3 has no name. Intersect | Union gives 6, which is also unnamed.
/// </summary>
internal enum Toggle : int
{
	Off = 0,
	On = 1,
	Intersect = 2,
	// One coverage: PyramidNodeSchema passes Intersect, BlendedSource tests Intersection.
	Intersection = Intersect,
	Union = 4,
}

/// <summary>
/// The callback receives the PatchKey, the Result so far, the buffer and a caller-supplied state
/// object, and it returns a Result.
/// </summary>
internal delegate Result CommandCallback(PatchKey key, Result result, ColorBuffer buffer, object state);

internal interface PyramidSourceData : IRenderSurface<ColorBuffer>, IRenderTarget, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, IAcquirable<PyramidSourceData>
{
	[Releases]
	[Configure]
	PyramidSourceData Save();
	[Releases]
	[Configure]
	PyramidSourceData SaveWith(PyramidCache cache, int id);
	/// <summary>An acquired reference to this pyramid that the caller must dispose.</summary>
	PyramidSourceData AsPyramid();
	/// <summary>
	/// AcquirePyramid forwards to AsPyramid, so the returned reference has to be disposed in the
	/// same way.
	/// </summary>
	PyramidSourceData AcquirePyramid() => AsPyramid();
	/// <summary>The tile padding (Left), as passed on when resampling.</summary>
	int RenderTarget => Left;
	/// <summary>
	/// Returns whatever the inherited ToConfig gives, without changing it.
	/// </summary>
	ConfigValue __nc52c5cb159fd21bc7eede5ba() => ToConfig();
	Interval GetDistortion(int level, int x, int y);
	[Synchronized]
	void Draw(Orientation orientation, int level, int x, int y, ColorBuffer buffer, int offsetX = 0, int offsetY = 0);
	[Releases]
	[Configure]
	PyramidSourceData Apply(Point point, Interval interval);
	[Configure]
	[Releases]
	PyramidSourceData Clip(int level);
	[Configure]
	[Releases]
	PyramidSourceData Rotate(int steps);
	[Configure]
	[Releases]
	PyramidSourceData Scale(int factor);
}

/// <summary>
/// This adds a settable CommandCallback and an object Tag to a pyramid, and both can be replaced
/// after the surface is created.
/// </summary>
internal interface ITaggedSurface : PyramidSourceData, IRenderSurface<ColorBuffer>, IRenderTarget, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, IAcquirable<PyramidSourceData>
{
	CommandCallback Callback { get; set; }
	object Tag { get; set; }
}

internal interface IRenderSurface<in TBuffer> : IRenderTarget, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory where TBuffer : class
{
	/// <summary>
	/// Render addresses a tile by PatchKey, while RenderAt addresses it by orientation, level and
	/// x, y. Both default the offsets to 0.
	/// </summary>
	[Synchronized]
	Result Render(PatchKey key, TBuffer buffer, int offsetX = 0, int offsetY = 0);
	[Synchronized]
	Result RenderAt(Orientation orientation, int level, int x, int y, TBuffer buffer, int offsetX = 0, int offsetY = 0);
}

internal interface IRenderTarget : IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory
{
	[Indexed]
	Fit Surface { get; }
	[Indexed]
	RenderFlags2 Palette { get; }
	[Indexed]
	int Width { get; }
	[Indexed]
	int Height { get; }
	[Indexed]
	ITypedNotifier<TileVisit> Items2 { get; }
	[Indexed]
	int Left { get; }
	[Indexed]
	int Top { get; }
	[Synchronized]
	void Flush(DrawFlags flags);
	TileCoverage Snapshot(TileCoverage coverage = null);
	[Synchronized]
	bool IsVisible2(PatchKey key);
	[Synchronized]
	bool Contains(Orientation orientation, int level, int x, int y);
}

internal interface ISampleSurface : IRenderSurface<SampleLevel>, IRenderTarget, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, IAcquirable<ISampleSurface>
{
	[Indexed]
	PixelFormat Region { get; }
	[Indexed]
	int Stride { get; }
	[Releases]
	[Configure]
	ISampleSurface SaveWith(SaveFormat format, int quality);
	/// <summary>
	/// ToRenderContext turns a sample surface, which renders into SampleLevel, into a
	/// PyramidSourceData, which renders into ColorBuffer.
	/// </summary>
	[Releases]
	[Configure]
	PyramidSourceData ToRenderContext();
}

/// <summary>
/// Stretch is 3, which is Contain and Cover together, and Nothing is an alias of None (0). The
/// lowercase names from 128 up are separate bits.
/// </summary>
[System.Flags]
internal enum Fit : int
{
	None = 0,
	Contain = 1,
	Cover = 2,
	Stretch = 3,
	Alpha = 4,
	EagerValidate = 8,
	KeepData = 16,
	Nothing = 0,
	Opaque = 32,
	Transparent = 64,
	overlay = 128,
	pyramid = 256,
	terrain = 512,
}

/// <summary>
/// Several names share 0, -1, 5 and 9. A switch can therefore name only one of Ok, Complete,
/// Something, Filled and Success. Unlike Nothing and Missing (9), None is the separate value 10.
/// </summary>
internal enum Result : int
{
	/// <summary>
	/// Failure is negative and Ok is zero, so default(Result) is Ok and a sign test separates
	/// failure from the non-negative outcomes (DownsampleTileSource and ShadowTileSource return any
	/// result below Ok as it is).
	/// </summary>
	Failure = -1,
	Failed = -1,
	Error = -1,
	Aborted = -2,
	/// <summary>A tile drawn with data: the pyramid layers' Something, ConstantPyramid's Complete,
	/// BlendedSource's and WriteBuffer's Filled, the Ok that DownsampleTileSource, CopyTilesTask and
	/// HttpTilePyramid give and the Success that UrlTilePyramid tests are one outcome.</summary>
	Ok = 0,
	Complete = 0,
	Something = 0,
	Partial = 1,
	Blank = 4,
	/// <summary>An entry without data (PyramidLayerBase's ReadOnly; CopyTilesTask writes it as a null tile).</summary>
	Empty = 5,
	ReadOnly = 5,
	Filled = Ok,
	/// <summary>No entry (the layers' Nothing).</summary>
	Missing = 9,
	Nothing = 9,
	None = 10,
	Pending = 12,
	Success = Ok,
	Transparent = 16,
	Void = 17,
}

internal enum Priority2 : int
{
	Low = 0,
	Normal = 1,
	High = 2,
	BoundingBox = 3,
	Tiled = 4,
	TiledFromLevelOne = 5,
}

/// <summary>
/// Add, Subtract, Multiply and Divide return IColorFunction, so color functions compose by
/// chaining. This is separate from the long-valued Sum inherited from IGenericArithmetic.
/// </summary>
[Singleton]
internal interface IColorFunction : IGenericArithmetic<long, IColorFunction>, INumericValue<long>, IValueMarker, ISerializable, IFactory, System.IEquatable<IValueMarker>
{
	[HotPath]
	IColorFunction Add(IColorFunction other);
	[HotPath]
	IColorFunction Subtract(IColorFunction other);
	[HotPath]
	IColorFunction Multiply(IColorFunction other);
	[HotPath]
	IColorFunction Divide(IColorFunction other);
}

/// <summary>
/// TValue must be a struct implementing IEquatable of itself. ComputeValue and ExecuteFunction both
/// forward to Evaluate, so implementations supply only the Evaluate overloads.
/// </summary>
internal interface INumericValue<TValue> : IValueMarker, ISerializable, IFactory, System.IEquatable<IValueMarker> where TValue : struct, System.IEquatable<TValue>
{
	TValue Value { get; }
	TValue Evaluate(Vector3 vector);
	TValue From(double x, double y, double z);
	TValue Evaluate(double x, double y, double z);
	ConfigValue ToConfigValue();
	bool IsEqualTo(TValue other);
	[HotPath]
	INumericValue<TValue> Combine(TValue left, TValue right);
	[HotPath]
	INumericValue<TValue> Zero();
	/// <summary>Same as <see cref="Evaluate"/>.</summary>
	TValue ComputeValue(double x, double y, double z) => Evaluate(x, y, z);
	/// <summary>Same as <see cref="Evaluate"/>.</summary>
	TValue ExecuteFunction(double x, double y, double z) => Evaluate(x, y, z);
	/// <summary>Same as <see cref="Evaluate(Vector3)"/>.</summary>
	TValue ComputeValue(Vector3 vector) => Evaluate(vector);
}

internal interface IValueMarker : ISerializable, IFactory, System.IEquatable<IValueMarker>
{
	bool IsNumeric { get; }
}

/// <summary>
/// TSelf is covariant and must be a class implementing INumericValue&lt;TValue&gt;. Sum and Unit
/// therefore return the concrete function interface: for example, IScalarFunction.Sum returns
/// IScalarFunction.
/// </summary>
internal interface IGenericArithmetic<TValue, out TSelf> : INumericValue<TValue>, IValueMarker, ISerializable, IFactory, System.IEquatable<IValueMarker> where TValue : struct, System.IEquatable<TValue> where TSelf : class, INumericValue<TValue>
{
	[HotPath]
	TSelf Sum(TValue left, TValue right);
	[HotPath]
	TSelf Unit();
	[HotPath]
	TSelf Transform(IVectorFunction vector);
}

[Singleton]
internal interface IScalarFunction : IGenericArithmetic<double, IScalarFunction>, INumericValue<double>, IValueMarker, ISerializable, IFactory, System.IEquatable<IValueMarker>
{
	[HotPath]
	IScalarFunction Negate();
	[HotPath]
	IScalarFunction Add(IScalarFunction other);
	[HotPath]
	IScalarFunction Reciprocal();
	[HotPath]
	IScalarFunction Lerp(double from, double to);
	[HotPath]
	IScalarFunction Multiply(IScalarFunction other);
	[HotPath]
	IScalarFunction Abs();
	[HotPath]
	IScalarFunction Power(IScalarFunction other);
	[HotPath]
	IScalarFunction Min(IScalarFunction other);
	[HotPath]
	IScalarFunction Max(IScalarFunction other);
	/// <summary>
	/// Make is the only member here without HotPath, and all three of its parameters default to 0.
	/// </summary>
	IScalarFunction Make(double nan = 0d, double neg = 0d, double pos = 0d);
	[HotPath]
	IScalarFunction Floor();
	[HotPath]
	IScalarFunction Remainder(IScalarFunction other);
	[HotPath]
	IScalarFunction Sqrt();
	[HotPath]
	IScalarFunction Sign();
	[HotPath]
	IScalarFunction Clamp(IVectorLike range, double min, double max);
	[HotPath]
	IScalarFunction Round();
	[HotPath]
	IScalarFunction Truncate();
	[HotPath]
	IScalarFunction Divide(IScalarFunction other);
}

[Singleton]
internal interface IVectorFunction : IGenericArithmetic<Vector3, IVectorFunction>, INumericValue<Vector3>, IValueMarker, ISerializable, IFactory, System.IEquatable<IValueMarker>
{
	[HotPath]
	IVectorFunction Add(IVectorFunction other);
	[HotPath]
	IVectorFunction Union(IVectorFunction other);
	[HotPath]
	IVectorFunction Invert();
	[HotPath]
	IVectorFunction Divide(IVectorFunction other);
}

/// <summary>
/// Values 0 to 14 are levels and 15 to 42 are operation names. Pairs such as Div and Divide, or Neg
/// and Negate, have different values (20 and 21, 29 and 30), so they do not compare equal.
/// </summary>
[EnumInfo]
internal enum Level2 : int
{
	Level0 = 0,
	Level1 = 1,
	Level22 = 2,
	Level3 = 3,
	Level4 = 4,
	Level5 = 5,
	Level6 = 6,
	Level7 = 7,
	Level8 = 8,
	Level9 = 9,
	Level10 = 10,
	Level11 = 11,
	Level12 = 12,
	Level13 = 13,
	Level14 = 14,
	Abs = 15,
	Acos = 16,
	Add = 17,
	Atan = 18,
	Cos = 19,
	Div = 20,
	Divide = 21,
	Floor = 22,
	Inv = 23,
	Log = 24,
	Max = 25,
	Min = 26,
	Mul = 27,
	Multiply = 28,
	Neg = 29,
	Negate = 30,
	Pow = 31,
	Power = 32,
	Recip = 33,
	Reciprocal = 34,
	Remainder = 35,
	Round = 36,
	Sign = 37,
	Sin = 38,
	Sqr = 39,
	Sqrt = 40,
	Sub = 41,
	Truncate = 42,
}

/// <summary>
/// The states use 0 to 3 and the op codes use 4 to 7. Each alias below reuses one of those four op
/// values.
/// </summary>
[EnumInfo]
internal enum Mode : int
{
	Idle = 0,
	Running = 1,
	Paused = 2,
	Stopped = 3,
	// The vector-noise op codes: config names (Add, Sub, Mul, Norm), the IVectorFunction methods
	// that make them and the names OpVectorFunction evaluates are one code each.
	Add = 4,
	Sub = 5,
	Mul = 6,
	Norm = 7,
	Divide = Sub,
	Union = Mul,
	Invert = Norm,
	union = Add,
	difference = Sub,
	intersection = Mul,
	symmetric_difference = Norm,
}

internal delegate bool IndexedPredicate<in TItem>(TItem item, int index);

[ValueContract]
internal interface IOrderedValue<in TValue> : System.IComparable<TValue> where TValue : struct
{
	Orientation Kind { get; }
	bool IsPositive { get; }
	int Rank { get; }
	int Precision { get; }
}

internal interface IIndexedSource<out TValue> : ICountable, IScatterTarget, IProgressReporter, IPathHolder where TValue : struct
{
	TValue ValueAt(int index);
}

internal interface ICountable : IScatterTarget, IProgressReporter, IPathHolder
{
	int Count { get; }
	void Reset();
	int Rank(int index);
	int Select2(int index);
	int Skip(int count);
	bool Contains(int index);
}

[ValueContract]
internal interface IOrderedSink<in TValue> : IOrderedValue<TValue>, System.IComparable<TValue> where TValue : struct
{
	void Write(Triangulator2 triangulator, IGridState state);
}

/// <summary>
/// Each TValue is itself an IOrderedSink, so WriteBatch can have items write themselves into the
/// triangulator and grid state. The optional filter gets each item with its index, and start
/// defaults to 0.
/// </summary>
internal interface IBatchSink<out TValue> : IFlushable, ICountable, IScatterTarget, IProgressReporter, IPathHolder, IIndexedSource<TValue> where TValue : struct, IOrderedSink<TValue>
{
	void WriteBatch(Triangulator2 triangulator, IGridState state, IndexedPredicate<TValue> filter = null, int start = 0);
}

internal interface IFlushable : ICountable, IScatterTarget, IProgressReporter, IPathHolder
{
	void Flush();
}

internal interface IColumnSpec
{
	CoordinateSystem Type { get; }
	int Width { get; }
	FloatVector4 Format { get; }
	Point2 GetValue(int index);
}

internal interface ICursor
{
	int Position { get; }
	Plane Seek(int position);
}

internal interface IResettable : IScatterTarget, IProgressReporter, IPathHolder
{
	bool IsAtEnd { get; }
	void Rewind();
}

internal interface RangeTarget : IHasPrimary
{
	double Scalar { get; set; }
}

internal interface IFilter : IPathHolder
{
	float Single { get; set; }
}

internal interface IFloatScalar : IPathHolder, IHasPrimary, IHasTertiary
{
	float Ratio { get; set; }
}

internal interface IProgressReporter : IPathHolder
{
	MeshMarks Target { set; }
}

internal interface IScatterTarget : IProgressReporter, IPathHolder
{
	MeshMarks Source3 { get; set; }
	MeshTree Sink { get; }
	void Apply(Orientation orientation = Orientation.Inward);
	void Move(int from, int to);
	void Select(int index);
}

internal interface IFlagA
{
	bool IsArmed { get; set; }
}

internal interface IFlagB
{
	bool IsLatched { get; set; }
}

internal interface IComputeKernel
{
	VertexLayout Layout { get; }
	int Steps { get; }
	float Compute(Vector3 position, Vector32 direction, float radius, Vector32 lower, Vector32 upper, float threshold, int iterations, long seed, ByteBuffer buffer);
	void Initialize(PlantSettings settings, Vector3 origin);
	/// <summary>Plants one instance (Compute); returns its size, negative when nothing was planted.</summary>
	float Plant(Vector3 position, Vector32 direction, float radius, Vector32 lower, Vector32 upper, float threshold, int iterations, long seed, ByteBuffer buffer) =>
		Compute(position, direction, radius, lower, upper, threshold, iterations, seed, buffer);
	/// <summary>
	/// Prepare forwards to Initialize, just as Plant forwards to Compute.
	/// </summary>
	void Prepare(PlantSettings settings, Vector3 origin) => Initialize(settings, origin);
}

/// <summary>
/// Mask is 127, covering One through SixtyFour. All is 16383, which is 2^14 - 1 and covers every
/// bit up to Weight (8192), since 8192 × 2 - 1 = 16383.
/// </summary>
[System.Flags]
internal enum Flags3 : int
{
	None = 0,
	One = 1,
	Two = 2,
	Four = 4,
	Eight = 8,
	Sixteen = 16,
	ThirtyTwo = 32,
	SixtyFour = 64,
	Mask = 127,
	All = 16383,
	Direction = 128,
	Group = 256,
	Indices = 512,
	Normal = 1024,
	Position = 2048,
	Scale = 4096,
	Weight = 8192,
}

internal delegate void VisitorAction(ICursor cursor, MarchingTetrahedra algorithm);

/// <summary>
/// All is 63, covering Read through Lock only. The frustum planes start at 64, so Left shifted left
/// five times gives Far: 64 × 32 = 2048.
/// </summary>
[System.Flags]
internal enum Capabilities : int
{
	None = 0,
	Read = 1,
	Write = 2,
	Seek = 4,
	Append = 8,
	Share = 16,
	Lock = 32,
	All = 63,
	// View frustum planes: ViewFrustum.ExtractFromMatrix walks them by doubling from Left to Far.
	Left = 64,
	Right = 128,
	Top = 256,
	Bottom = 512,
	Near = 1024,
	Far = 2048,
}

[EnumInfo]
internal enum Orientation : int
{
	/// <summary>
	/// default(Orientation) is 0, which is North, not Unknown. This is why parameters that want no
	/// orientation use Orientation.Unknown as their default explicitly.
	/// </summary>
	Unknown = -1,
	North = 0,
	East = 1,
	South = 2,
	West = 3,
	Up = 4,
	Down = 5,
	Inward = 6,
	/// <summary>
	/// The axis names reuse the compass values, so PositiveX equals North and PosZ equals Up. Back,
	/// PositiveZ and Up are all 4.
	/// </summary>
	PositiveX = 0,
	NegativeX = 1,
	PositiveY = 2,
	NegativeY = 3,
	PositiveZ = 4,
	NegativeZ = 5,
	PosX = 0,
	NegX = 1,
	PosY = 2,
	NegY = 3,
	PosZ = 4,
	NegZ = 5,
	None = 7,
	All = 8,
	Auto = 10,
	// Flat, Planar, Top and Any name the one face of a flat grid: CanvasBase's slot 5, NegZ (u, v, 0).
	Flat = NegativeZ,
	Any = NegativeZ,
	Planar = NegativeZ,
	Both = 13,
	// LatLon.FromCubemapFace puts Front at latitude 0, longitude 0, which CubemapMath maps onto NegZ.
	Front = NegativeZ,
	Back = PositiveZ,
	Top = NegativeZ,
	Identity = 17,
	Default = 18,
	Invalid = 19,
	Unspecified = 20,
}

internal interface IRenderLayer : Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory
{
	bool IsVisible { get; }
	[Synchronized]
	void Attach(Raster raster);
}

internal interface ILayerInfo
{
	[Indexed]
	RasterGridPosition Layer { get; }
}

/// <summary>
/// Invert returns another pair. Apply maps three coordinates to a Vector3, and ApplyFour maps four
/// to a DoubleVector4.
/// </summary>
internal interface ITransformPair
{
	RasterGridPosition Left { get; }
	WrapOrClamp LeftBound { get; }
	WrapOrClamp RightBound { get; }
	RasterGridPosition Right { get; }
	WrapOrClamp UpperBound { get; }
	WrapOrClamp LowerBound { get; }
	ITransformPair Invert();
	Vector3 Apply(double x, double y, double z);
	DoubleVector4 ApplyFour(double x, double y, double z, double w);
}

internal interface ITransformSource : IFactory
{
	ICopyable Metadata { get; set; }
	/// <summary>
	/// Compose and Blend take identical parameters, with inverse and strict both defaulting to
	/// false.
	/// </summary>
	ITransformPair Compose(RasterGridPosition from, RasterGridPosition to, bool inverse = false, bool strict = false);
	ITransformPair Blend(RasterGridPosition from, RasterGridPosition to, bool inverse = false, bool strict = false);
}

internal interface IRenderOptions : Drawing, Disposable, IDisposableResource, System.IDisposable, IRenderResource, IDescribable, IFactory
{
	[Releases]
	[Configure]
	IRenderOptions WithMatrix(ICopyable matrix);
	[Releases]
	[Configure]
	IRenderOptions WithSource(ITransformSource source);
}

internal interface Region : ILayerInfo
{
	int RowCount { get; }
	SwitchState Columns { get; }
	int ColumnCount { get; }
	/// <summary>
	/// IsInside and Intersects both default orientation to Down.
	/// </summary>
	bool IsInside(int x, int y, Orientation orientation = Orientation.Down);
	int Intersects(int x, int y, int width, int height, Orientation orientation = Orientation.Down);
	void Bind(Predicate2<CubemapRect> predicate);
}

internal interface IColumnItem : IFactory
{
	int Index { get; }
	IVectorShape Shape4 { get; }
}

/// <summary>
/// TItem is covariant and must be an IColumnItem, and the factory is an IColumnItem as well.
/// </summary>
internal interface IItemFactory<out TItem> : IColumnItem, IFactory where TItem : IColumnItem
{
	TItem Create(int index);
	TItem CreateAt(CoordinateSystem system, double offset = 0d);
	TItem CreateScaled(double factor = 0d);
	TItem CreateFrom(IVectorShape shape);
}

internal interface IItemCache<TItem> : ISourced, ILayerInfo where TItem : class, IColumnItem
{
	double Weight { get; set; }
	IReadOnlyList<TItem> Items { get; }
	/// <summary>
	/// Store defaults replace to false, and Evict defaults force to false.
	/// </summary>
	TItem Store(TItem item, bool replace = false);
	[Synchronized]
	TItem Evict(TItem item, bool force = false);
	void Touch(TItem item);
}
