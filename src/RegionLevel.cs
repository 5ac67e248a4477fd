/// <summary>
/// One named level of a mesh region; the region disposes its levels with itself.
/// </summary>
internal abstract class RegionLevel : DisposableBase
{
}
