/// <summary>
/// Adds the slot to the target only when the measurer reports that it does not support that slot.
/// </summary>
internal static class AddIfAbsentExtensions
{
   public static void AddIfAbsent(this IMeasurer measurer, SlotIndex slot, IMatchTest<SlotIndex> target)
   {
      if (!measurer.Supports(slot))
      {
         target.Add(slot);
      }
   }
}
