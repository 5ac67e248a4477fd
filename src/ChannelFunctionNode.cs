/// <summary>
/// Expression node that applies a named function to one channel of its operand. CreateNode
/// normalizes the operand for the given axes and asks it to build the result by name, and
/// DescribeCore writes the operand, name and channel to a config value.
/// </summary>
internal sealed class ChannelFunctionNode : UnaryImageExpression
{
	private readonly ElementKind mChannel;
	private readonly string mFunctionName;

	public override int GetHashCode()
	{
		// Only the base hash is mixed with a fixed constant, so nodes that differ only by channel
		// or name share a hash; EqualsCore still tells them apart.
		return HashCodeCombiner.MixInt(base.GetHashCode(), 0x2171b46d);
	}

	protected override bool EqualsCore(ImageExpression expression)
	{
		ChannelFunctionNode other;
		if ((other = expression as ChannelFunctionNode) == null)
			return false;

		return mChannel == other.mChannel && mFunctionName == other.mFunctionName && base.EqualsCore(expression);
	}

	protected override IMutableMeasurement CreateNode(Axes axes)
	{
		return ((ISelfFactory<IMutableMeasurement>)Operand.Normalize(axes)).CreateFromName(mFunctionName, mChannel);
	}

	protected override ConfigValue DescribeCore()
	{
		return ImageOperations.Factory.Get().FunctionOp.CreateValue().NewInstance().SetConfigured("image", (IFactory)Operand).SetString("function", mFunctionName).SetChild("channel", ErrorFactory.ChannelNames.ToValue(mChannel)).Resolve(this);
	}

	internal ChannelFunctionNode(IUnitValue image, string functionName, ElementKind channel)
		: base(image)
	{
		mFunctionName = functionName;
		mChannel = channel;
	}
}
