/// <summary>
/// GetSlice scales an index's transform by its element's metadata factor divided by the node's
/// factor; with no unit, ComputeRatio returns the factor unchanged.
/// </summary>
internal static class SliceExtensions
{
	[HotPath]
	public static Affine3d GetSlice(this IModelNode node, int index)
	{
		return node.GetTransform(index).Scaled(ComputeRatio(node.GetElement(index), node.Metadata));
	}

	[HotPath]
	public static double ComputeRatio(this IModelNode node, UnitOfMeasure unit = null)
	{
		if (unit == null)
		{
			return node.Metadata.Factor;
		}
		return node.Metadata.Factor / unit.Factor;
	}
}
