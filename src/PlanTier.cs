/// <summary>
/// Tier levels from Basic = 0.
/// </summary>
[EnumDescriptor]
internal enum PlanTier
{
	Basic = 0, Standard = 1, Premium = 2
}
