/// <summary>
/// Measures a SlotIndex parameter, optionally in a given unit, and says whether a slot is
/// supported.
/// </summary>
internal interface IMeasurer
{
	double Measure(SlotIndex slot, UnitOfMeasure unit = null);

	bool Supports(SlotIndex slot);
}
