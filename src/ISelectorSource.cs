/// <summary>
/// Picks an ISelector by a long key, optionally from a Vector32 origin.
/// </summary>
internal interface ISelectorSource
{
	ISelector Select(long key);


	ISelector SelectFrom(Vector32 origin, long key);
}
