/// <summary>
/// Self-typed factory; every member returns a new TSelf and is marked Configure and Releases. The
/// class constraint keeps TSelf a reference type.
/// </summary>
internal interface ISelfFactory<TSelf> where TSelf : class
{
	/// <summary>
	/// index defaults to 0 when omitted.
	/// </summary>
	[Configure, Releases]
	TSelf CreateFromCount(int count, int index = 0);

	[Configure, Releases]
	TSelf CreateDefault();

	[Releases, Configure]
	TSelf CreateBlank();

	[Configure, Releases]
	TSelf CreateOfKind(ElementKind kind);

	[Configure, Releases]
	TSelf CreateRect(int x, int y, int width, int height);

	/// <summary>
	/// The default ticks value is the negative long -2^48, with a default step of 1.
	/// </summary>
	[Configure, Releases]
	TSelf CreateFromTicks(long ticks = -281474976710656L, int step = 1);

	/// <summary>
	/// kind defaults to ElementKind.Unknown when no kind is given.
	/// </summary>
	[Configure, Releases]
	TSelf CreateFromName(string name, ElementKind kind = ElementKind.Unknown);

	[Configure, Releases]
	TSelf CreateVariant(ElementKind kind);

	/// <summary>
	/// The template argument is Borrowed, like every other borrowed argument in this factory.
	/// </summary>
	[Configure, Releases]
	TSelf CreateVariant(ElementKind kind, [Borrowed] TSelf template);

	[Configure, Releases]
	TSelf CreateFromKind(ElementKind kind);

	/// <summary>
	/// other is Borrowed and is combined with this instance using the given blend mode.
	/// </summary>
	[Configure, Releases]
	TSelf Merge([Borrowed] TSelf other, ColorOperation mode);

	/// <summary>
	/// size defaults to 1.
	/// </summary>
	[Configure, Releases]
	TSelf CreateSized(int size = 1);

	/// <summary>
	/// Cells are laid out in columns by rows, starting-aligned unless another alignment is given.
	/// </summary>
	[Configure, Releases]
	TSelf CreateGrid(int columns, int rows, Alignment2 alignment = Alignment2.Start);

	[Configure, Releases]
	TSelf CreateTagged(Visibility visibility);

	[Configure, Releases]
	TSelf CreateFromScale(double scale);

	[Configure, Releases]
	TSelf CreateFromSource(Raster raster);

	/// <summary>
	/// flags defaults to RenderFlags2.None, so only the buffer options apply.
	/// </summary>
	[Configure, Releases]
	TSelf CreateWithFlags(BufferOptions options, RenderFlags2 flags = RenderFlags2.None);

	[Configure, Releases]
	TSelf CreateFromRatio(double ratio);

	[Configure, Releases]
	TSelf CreateFromMapping(ColorMapping mapping, bool invert = false);

	[Configure, Releases]
	TSelf CreateFromUnit(Interval interval);

	[Configure, Releases]
	TSelf CreateNew();

	/// <summary>
	/// fallback defaults to false.
	/// </summary>
	[Configure, Releases]
	TSelf CreateTaggedOrDefault(Visibility visibility, bool fallback = false);

	/// <summary>Same as <see cref="CreateVariant(ElementKind)"/>: the intensity of this goes into the channel.</summary>
	TSelf IntensityTo(ElementKind kind) => CreateVariant(kind);

	/// <summary>Same as <see cref="CreateVariant(ElementKind, TSelf)"/>.</summary>
	TSelf IntensityTo(ElementKind kind, TSelf template) => CreateVariant(kind, template);

	/// <summary>Same as <see cref="CreateOfKind"/>: the intensity comes from the channel.</summary>
	TSelf IntensityFrom(ElementKind kind) => CreateOfKind(kind);

	/// <summary>Same as <see cref="CreateFromMapping"/>.</summary>
	TSelf WithRange(ColorMapping mapping, bool reinterpret) => CreateFromMapping(mapping, reinterpret);
}
