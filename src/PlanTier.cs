/// <summary>
/// Tier levels from Basic = 0.
/// </summary>
[EnumDescriptor]
internal enum PlanTier
{
	Basic = 0, Standard = 1, Premium = 2,
	// As a downsampling filter: the mean, minimum or maximum of each 2x2 block.
	Average = 0, Minimum = 1, Maximum = 2, Default = Average,
	// No filtering.
	None = 0
}
