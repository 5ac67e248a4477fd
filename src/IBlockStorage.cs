/// <summary>
/// Marks a store of variable-length blocks addressed by offset.
/// </summary>
internal interface IBlockStorage
{
}
