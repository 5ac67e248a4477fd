/// <summary>
/// Slot numbers 0 to 8, with Invalid = -1.
/// </summary>
internal enum SlotIndex
{
	Invalid = -1, Zero = 0, One = 1, Two = 2, Three = 3, Four = 4, Five = 5, Six = 6, Seven = 7, Eight = 8
}
