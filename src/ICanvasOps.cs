/// <summary>
/// Chainable canvas operations, each marked Configure and Releases and returning an ILayerCanvas,
/// except Start, which returns an ILinkedLayer, and Build, which returns PyramidSourceData.
/// </summary>
internal interface ICanvasOps
{
	[Configure, Releases]
	ILayerCanvas Fill(Sample sample, int count);

	/// <summary>
	/// The canvas is borrowed; inverse defaults to false.
	/// </summary>
	[Configure, Releases]
	ILayerCanvas Clip([Borrowed] ILayerCanvas canvas, bool inverse = false);

	/// <summary>
	/// Defaults to SourceOver colour mode with Normal scalar blending.
	/// </summary>
	[Configure, Releases]
	ILayerCanvas Blend([Borrowed] ILayerCanvas canvas, ColorOperation mode = ColorOperation.SourceOver, ScalarOperation blend = ScalarOperation.Normal);

	[Configure, Releases]
	ILayerCanvas Invert([Borrowed] ILayerCanvas canvas);

	[Configure, Releases]
	ILinkedLayer Start();

	[Configure, Releases]
	ILayerCanvas Repeat(int count);

	[Configure, Releases]
	ILayerCanvas WithOptions(BufferOptions options);

	[Configure, Releases]
	ILayerCanvas Crop(int width, int height, bool keep);

	/// <summary>
	/// Defaults: size 256, levels and offset 0, Fit.None, and no selector, model or sink.
	/// </summary>
	[Configure, Releases]
	PyramidSourceData Build(int size = 256, int levels = 0, int offset = 0, ISelector selector = null, Fit fit = Fit.None, IMathModel model = null, IElementSink sink = null);

	[Configure, Releases]
	ILayerCanvas Restrict(VerticalRange range, UnitOfMeasure unit = null, bool inclusive = false);

	[Configure, Releases]
	ILayerCanvas ApplyBit(INumber number);
}
