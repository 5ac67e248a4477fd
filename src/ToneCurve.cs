/// <summary>
/// Applies an expression as a tone curve to one channel, or to whole colors, of an image. The
/// constructor evaluates the expression at 69,616 evenly spaced inputs and stores the results in
/// mProfile. ReadRows pulls each row from the wrapped image and maps its values through Translate,
/// which interpolates between profile entries; a NaN result makes the pixel transparent.
/// </summary>
internal sealed class ToneCurve : ChannelNode
{
	private readonly ElementKind mChannel;
	[Borrowed]
	private IMutableMeasurement mImage;
	private int[] mProfile;

	public override IMutableMeasurement CreateBlank()
	{
		mImage = mImage.Prepare();
		return this;
	}

	protected override void ReleaseResources()
	{
		if (mImage != null)
		{
			mImage.Dispose();
			mImage = null;
		}
		mProfile = null;

		base.ReleaseResources();
	}

	protected override void ReadRows(int row, AudioChunk source)
	{
		mImage.IndexOf(source);

		switch (mChannel)
		{
			case ElementKind.Red:
			case ElementKind.Green:
			case ElementKind.Blue:
			case ElementKind.Alpha:
			{
				// Visits the element at offset (int)mChannel - 1 in every group of four; i >> 2 is
				// the pixel that element belongs to.
				for (int i = (int)mChannel - 1; i < source.Pixels.Length; i += 4)
				{
					int color = Translate(source.Pixels[i]);
					if (color < 0)
						source.SetTransparent(i >> 2);
					else
						source.Pixels[i] = color;
				}
				return;
			}
			case ElementKind.All:
			{
				for (int i = 0; i < Width; i++)
				{
					int color = Translate(source.GetColor(i));
					if (color < 0)
						source.SetTransparent(i);
					else
						source.SetColor(i, color, 0x00ffffff);
				}
				break;
			}
		}
	}

	protected override void DiscardRows(int count)
	{
		mImage.Resize(count);
	}

	internal ToneCurve(Axes axes, [Borrowed] IMutableMeasurement image, string expression, ElementKind channel)
		: base(axes)
	{
		mImage = image;
		mChannel = channel;

		Setup(image, (IMeasurement)null);
		SetupScale(image, (IMeasurement)null);
		SetupEncoding(image, (IMeasurement)null);
		Setup(image);
		SetupScale(image.Magnitude);
		Setup(image.Mode);
		Setup(image.Count, image.Precision, (channel == ElementKind.All ? RenderFlags2.Rgb : image.Render) | RenderFlags2.Cached | RenderFlags2.Buffered);
		// When no buffer is needed, the expression is not parsed and the profile is not built.
		if (!NeedsBuffer)
			return;

		try
		{
			VariableScope scope = CreateCurveParameters();
			ConfigExpression command = ConfigExpression.ParseExpression(expression, scope, ConfigType.Number);
			PsiNodeExtensions.ValidateNode(command, expression);
			Point2 range = Encoding.Range;
			ConfigValue result;
			double scale = range.X / 16777215.0;
			double bias = range.Y / 16777215.0;
			double gamma = channel == ElementKind.Alpha ? 1d : MathUtil.Clamp(Scale2);
			double inverseGamma = 1d / gamma;
			double inverseScale = 1d / scale;
			// raw below equals (linear^(1/gamma) - bias) / scale, built from these precomputed
			// values; A to F expose the same values to the expression.
			double offset = -bias / scale;
			VariableScopes.SetValue(scope, "A", scale);
			VariableScopes.SetValue(scope, "B", bias);
			VariableScopes.SetValue(scope, "C", gamma);
			VariableScopes.SetValue(scope, "D", inverseGamma);
			VariableScopes.SetValue(scope, "E", inverseScale);
			VariableScopes.SetValue(scope, "F", offset);

			mProfile = new int[69616];
			result = ConfigType.Number.CreateValue();
			for (int i = 0; i < mProfile.Length; i++)
			{
				// 69615 * 241 is 16,777,215, so entry i covers the 24-bit value i * 241, and the
				// largest value lands on the last entry.
				double linear = i / 69615d;
				double raw = MathUtil.Pow(linear, inverseGamma) * inverseScale + offset;
				VariableScopes.SetValue(scope, "lin", linear);
				VariableScopes.SetValue(scope, "raw", raw);

				command.Evaluate(scope, result);
				// NaN is stored as int.MinValue, which Translate turns into -1 and the callers
				// into transparency; other results are rounded and clamped to the range 0 to
				// 16,777,215.
				if (MathUtil.IsNaN(result.AsNumber))
					mProfile[i] = int.MinValue;
				else
					mProfile[i] = (int)MathUtil.Clamp(result.AsNumber * 16777215.0 + 0.5, 0d, 16777215.0);
			}
		}
		catch (TinmanException e)
		{
			// Parse and evaluation errors are added as error messages instead of leaving the
			// constructor, so the profile may stay null or be only partly filled.
			Messages.Add(ConfigMessageFactory.Create(e.Message, ConfigMessageKind.Error));
		}
	}

	internal static ConfigExpression CreateTransform(IResolver resolver, string text)
	{
		ConfigExpression result = ConfigExpression.ParseExpression(text, resolver, ConfigType.Number);
		PsiNodeExtensions.ValidateNode(result, text);
		return result;
	}

	internal static VariableScope CreateCurveParameters()
	{
		// Defines raw, lin and A to F on top of the built-in symbols; these are the names the
		// constructor assigns before each evaluation.
		VariableScope result = new VariableScope(NameNormalizer.LoadBuiltIns().Symbols);
		result.DefineSymbol("raw", ConfigType.Number);
		result.DefineSymbol("lin", ConfigType.Number);
		result.DefineSymbol("A", ConfigType.Number);
		result.DefineSymbol("B", ConfigType.Number);
		result.DefineSymbol("C", ConfigType.Number);
		result.DefineSymbol("D", ConfigType.Number);
		result.DefineSymbol("E", ConfigType.Number);
		result.DefineSymbol("F", ConfigType.Number);
		return result;
	}

	private int Translate(int decimalColor)
	{
		if (decimalColor < 0)
			return -1;

		// Splits the value into a profile index and a remainder from 0 to 240; for example, 500
		// gives entry 2 with remainder 18.
		int index = decimalColor % 241;
		decimalColor /= 241;

		int left;
		if ((left = mProfile[decimalColor]) < 0)
			return -1;
		else if (index == 0)
			return left;

		int right;
		if ((right = mProfile[decimalColor + 1]) < 0)
			return -1;
		// Linear interpolation rounded to nearest, with 120 being about half of 241. For remainder
		// 18 this is (223 * left + 18 * right + 120) / 241, and long keeps the products from
		// overflowing.
		return (int)(((241 - index) * (long)left + index * (long)right + 120) / 241);
	}
}
