/// <summary>
/// Whether the sky and lighting treat the terrain as flat or as a globe.
/// </summary>
internal enum ResultMode
{
    Flat = 0,
    Globe = 1,
}
